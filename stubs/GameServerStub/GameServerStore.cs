// Stands in for the game server's account database and the rules it applies to the launcher's requests:
// registration, password / session-token / Discord-ticket login, launch tickets, bans, maintenance and the
// live counters. All state lives in <data>/accounts.json and <data>/settings.json and is read and written on
// every call, so the CLI (or a test) can change a running server. Discord tickets are the files that the
// login stand-in (stubs/LoginStub) writes to <data>/discord-tickets/<ticket>.json.
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using AldeNia.Shared.Protocol;

namespace AldeNia.Stubs;

/// <summary>One player account as stored in accounts.json.</summary>
public sealed class GameAccount
{
    public string Nickname { get; set; } = "";
    /// <summary>PBKDF2-SHA256 hash and its salt (base64); both empty for an account made through Discord.</summary>
    public string PasswordHash { get; set; } = "";
    public string PasswordSalt { get; set; } = "";
    /// <summary>"ZEMĚ" or "PIRÁTI", the wire names.</summary>
    public string Faction { get; set; } = "";
    public int Rank { get; set; }
    public int Level { get; set; } = 1;
    public string DiscordId { get; set; } = "";
    public string DiscordName { get; set; } = "";
    public bool Banned { get; set; }
    public string BanReason { get; set; } = "";
    public bool Admin { get; set; }
    public bool MayPlayDuringMaintenance { get; set; }
    /// <summary>The account is in the game on some device ("already playing elsewhere").</summary>
    public bool Playing { get; set; }
    /// <summary>Session token → expiry in Unix seconds.</summary>
    public Dictionary<string, long> Sessions { get; set; } = new();
    public string LastLaunchTicket { get; set; } = "";
    public long LastLaunchTicketUnix { get; set; }
    public string AcceptedTerms { get; set; } = "";
    /// <summary>Device ids that logged into this account; a ban also shows on them without a session.</summary>
    public List<string> Devices { get; set; } = new();
    public long CreatedUnix { get; set; }
}

/// <summary>Server-wide settings, settings.json.</summary>
public sealed class GameServerSettings
{
    public string ServerName { get; set; } = "EUROPE 1";
    /// <summary>Sent in ServerHello; empty holds back no client.</summary>
    public string RequiredVersion { get; set; } = "";
    public bool Maintenance { get; set; }
    /// <summary>Announced end of the maintenance, Unix seconds; 0 = unknown. Maintenance ends only when turned off.</summary>
    public long MaintenanceEndUnixSeconds { get; set; }
    /// <summary>Added to the real counts (accounts, accounts flagged playing) in the status answer.</summary>
    public int RegisteredOffset { get; set; }
    public int OnlineOffset { get; set; }
    public long SessionLifetimeSeconds { get; set; } = 30L * 24 * 3600;
    /// <summary>Registration needs a non-empty LauncherAuthRequest.AcceptedTerms (the terms version accepted at setup).</summary>
    public bool RequireAcceptedTerms { get; set; } = true;
}

/// <summary>A Discord ticket as the login stand-in records it.</summary>
internal sealed class DiscordTicketRecord
{
    public string Ticket { get; set; } = "";
    public string Challenge { get; set; } = "";
    public string DiscordId { get; set; } = "";
    public string DiscordName { get; set; } = "";
    public long CreatedUnix { get; set; }
}

public sealed class GameServerStore
{
    // The launcher recognises these two lines word for word (MainWindow.cs) and shows them localised.
    public const string TokenExpiredText = "Přihlášení vypršelo, přihlas se prosím znovu.";
    public const string MaintenanceText = "Server je právě v údržbě, přihlášení není možné.";
    // The heading of the ban text; the launcher splits the text at "Důvod: " (ShowBanReason).
    public const string BanHeading = "Tvůj účet má zakázaný přístup do hry.";
    public const string Earth = "ZEMĚ";
    public const string Pirates = "PIRÁTI";
    public const int MinPasswordLength = 6;
    public static readonly TimeSpan DiscordTicketLifetime = TimeSpan.FromMinutes(10);

    private const int MaxFailures = 5;
    private static readonly TimeSpan FailureWindow = TimeSpan.FromMinutes(1);
    private const int HashIterations = 100_000;
    private static readonly Regex TicketPattern = new("^[A-Za-z0-9_-]{16,128}$");
    private static readonly JsonSerializerOptions Json = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    private readonly object gate = new();
    // Failed password logins per "nick:<nick>" and "device:<id>", kept in memory by the serving process.
    private readonly Dictionary<string, List<DateTimeOffset>> failures = new();

    public GameServerStore(string dataDir)
    {
        DataDir = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(DataDir);
    }

    public string DataDir { get; }
    public string AccountsPath => Path.Combine(DataDir, "accounts.json");
    public string SettingsPath => Path.Combine(DataDir, "settings.json");
    public string TicketDir => Path.Combine(DataDir, "discord-tickets");

    // ---------------- operator commands (CLI and tests) ----------------

    /// <summary>Writes the default settings file when there is none yet, so it can be edited by hand.</summary>
    public void EnsureFiles()
    {
        lock (gate)
        {
            if (!File.Exists(SettingsPath)) Save(SettingsPath, LoadSettings());
            if (!File.Exists(AccountsPath)) Save(AccountsPath, LoadAccounts());
        }
    }

    public GameAccount? FindAccount(string nick)
    {
        lock (gate) return Find(LoadAccounts(), nick);
    }

    public IReadOnlyList<GameAccount> Accounts()
    {
        lock (gate) return LoadAccounts();
    }

    /// <summary>Changes one account; false when there is no such nickname.</summary>
    public bool UpdateAccount(string nick, Action<GameAccount> change)
    {
        lock (gate)
        {
            List<GameAccount> accounts = LoadAccounts();
            GameAccount? account = Find(accounts, nick);
            if (account == null) return false;
            change(account);
            Save(AccountsPath, accounts);
            return true;
        }
    }

    public bool Ban(string nick, string reason) => UpdateAccount(nick, a => { a.Banned = true; a.BanReason = reason.Trim(); });
    public bool Unban(string nick) => UpdateAccount(nick, a => { a.Banned = false; a.BanReason = ""; });
    public bool Allow(string nick, bool allowed = true) => UpdateAccount(nick, a => a.MayPlayDuringMaintenance = allowed);
    public bool MakeAdmin(string nick, bool admin = true) => UpdateAccount(nick, a => a.Admin = admin);
    public bool SetPlaying(string nick, bool playing) => UpdateAccount(nick, a => a.Playing = playing);

    /// <summary>Every session of the account expires now; its tokens then get token_expired.</summary>
    public bool ExpireSessions(string nick)
    {
        long now = Now();
        return UpdateAccount(nick, a =>
        {
            foreach (string token in a.Sessions.Keys.ToList()) a.Sessions[token] = now - 1;
        });
    }

    public GameServerSettings Settings()
    {
        lock (gate) return LoadSettings();
    }

    public void UpdateSettings(Action<GameServerSettings> change)
    {
        lock (gate)
        {
            GameServerSettings settings = LoadSettings();
            change(settings);
            Save(SettingsPath, settings);
        }
    }

    /// <summary>Turns maintenance on (with an announced end in <paramref name="minutes"/>, if given) or off.</summary>
    public void SetMaintenance(bool on, int? minutes = null) => UpdateSettings(s =>
    {
        s.Maintenance = on;
        s.MaintenanceEndUnixSeconds = on && minutes > 0 ? Now() + minutes.Value * 60L : 0;
    });

    /// <summary>Offsets added to the real registered and online counts.</summary>
    public void SetCounters(int registeredOffset, int onlineOffset) => UpdateSettings(s =>
    {
        s.RegisteredOffset = registeredOffset;
        s.OnlineOffset = onlineOffset;
    });

    // ---------------- the launcher's requests ----------------

    public ServerHello Hello()
    {
        GameServerSettings s = Settings();
        return new ServerHello
        {
            RequiredVersion = s.RequiredVersion,
            ServerName = s.ServerName,
            Maintenance = s.Maintenance,
            MaintenanceEndUnixSeconds = s.Maintenance ? s.MaintenanceEndUnixSeconds : 0,
        };
    }

    public LauncherStatusResult Status(LauncherStatusRequest request)
    {
        lock (gate)
        {
            List<GameAccount> accounts = LoadAccounts();
            GameServerSettings settings = LoadSettings();
            long now = Now();
            GameAccount? account = request.SessionToken.Length == 0 ? null
                : accounts.FirstOrDefault(a => a.Sessions.TryGetValue(request.SessionToken, out long end) && end > now);
            // The launcher forgets its session when it shows a ban, so without a session the ban is
            // still reported to a device that was used with the banned account.
            GameAccount? banned = account is { Banned: true } ? account
                : account == null && request.DeviceId.Length > 0
                    ? accounts.FirstOrDefault(a => a.Banned && a.Devices.Contains(request.DeviceId))
                    : null;
            return new LauncherStatusResult
            {
                MayPlayDuringMaintenance = account != null && (account.MayPlayDuringMaintenance || account.Admin),
                IsAdmin = account is { Admin: true },
                HasProfile = account != null,
                Nickname = account?.Nickname ?? "",
                Rank = account?.Rank ?? 0,
                Level = account?.Level ?? 0,
                Faction = account?.Faction ?? "",
                RegisteredCount = accounts.Count + settings.RegisteredOffset,
                OnlineCount = accounts.Count(a => a.Playing) + settings.OnlineOffset,
                AlreadyPlaying = account is { Playing: true },
                Banned = banned != null,
                BanReason = banned != null ? BanText(banned) : "",
            };
        }
    }

    public LauncherAuthResult Authenticate(LauncherAuthRequest request)
    {
        lock (gate)
        {
            List<GameAccount> accounts = LoadAccounts();
            LauncherAuthResult result = Authenticate(request, accounts, LoadSettings());
            Save(AccountsPath, accounts);
            return result;
        }
    }

    private LauncherAuthResult Authenticate(LauncherAuthRequest r, List<GameAccount> accounts, GameServerSettings settings)
    {
        if (r.DiscordTicket.Length > 0) return DiscordLogin(r, accounts, settings);
        if (r.IsRegister) return Register(r, accounts, settings, null);
        if (r.Username.Length > 0) return PasswordLogin(r, accounts, settings);
        if (r.SessionToken.Length > 0) return TokenLogin(r, accounts, settings);
        return Fail(AuthErrorCodes.InvalidCredentials, "Zadej přezdívku a heslo.");
    }

    private LauncherAuthResult PasswordLogin(LauncherAuthRequest r, List<GameAccount> accounts, GameServerSettings settings)
    {
        string nick = r.Username.Trim();
        var keys = new List<string> { "nick:" + nick.ToLowerInvariant() };
        if (r.DeviceId.Length > 0) keys.Add("device:" + r.DeviceId);
        // The launcher swaps any text starting with "Too many" for its own localised line.
        if (keys.Any(IsRateLimited))
            return Fail(AuthErrorCodes.RateLimited, "Too many failed login attempts. Try again in a minute.");

        GameAccount? account = Find(accounts, nick);
        if (account == null)
        {
            RecordFailure(keys);
            return Fail(AuthErrorCodes.InvalidCredentials, "Přezdívka neexistuje nebo je heslo špatně.");
        }
        if (account.PasswordHash.Length == 0)
            return Fail(AuthErrorCodes.DiscordOnly, "Tento účet se přihlašuje jen přes Discord.");
        if (!VerifyPassword(account, r.Password))
        {
            RecordFailure(keys);
            return Fail(AuthErrorCodes.WrongPassword, "Špatné heslo.");
        }
        failures.Remove(keys[0]);
        return Complete(account, r, settings, null);
    }

    private static LauncherAuthResult TokenLogin(LauncherAuthRequest r, List<GameAccount> accounts, GameServerSettings settings)
    {
        GameAccount? account = accounts.FirstOrDefault(a => a.Sessions.ContainsKey(r.SessionToken));
        if (account == null || account.Sessions[r.SessionToken] <= Now())
        {
            account?.Sessions.Remove(r.SessionToken);
            return Fail(AuthErrorCodes.TokenExpired, TokenExpiredText);
        }
        return Complete(account, r, settings, r.SessionToken);
    }

    private LauncherAuthResult DiscordLogin(LauncherAuthRequest r, List<GameAccount> accounts, GameServerSettings settings)
    {
        // Unknown, expired and wrongly verified tickets all end the same way: the player starts the
        // Discord login again. The launcher closes its registration panel on "vypršel".
        DiscordTicketRecord? ticket = LoadTicket(r.DiscordTicket);
        bool expired = ticket != null && Now() - ticket.CreatedUnix > (long)DiscordTicketLifetime.TotalSeconds;
        if (ticket == null || expired || !ChallengeMatches(ticket.Challenge, r.DiscordVerifier))
        {
            if (expired) DeleteTicket(r.DiscordTicket);
            return Fail(AuthErrorCodes.DiscordTicketExpired, "Přihlášení přes Discord vypršelo, zkus to prosím znovu.");
        }

        GameAccount? account = accounts.FirstOrDefault(a => a.DiscordId == ticket.DiscordId);
        LauncherAuthResult result;
        if (r.IsRegister)
        {
            result = account != null
                ? Fail(AuthErrorCodes.DiscordAlreadyLinked, $"Tento Discord už je propojený s účtem {account.Nickname}.")
                : Register(r, accounts, settings, ticket);
        }
        else if (account == null)
        {
            // The ticket stays valid: the launcher sends it again with the chosen nickname and faction.
            return new LauncherAuthResult
            {
                ErrorMessage = "K tomuto Discordu zatím není žádný herní účet.",
                ErrorCode = AuthErrorCodes.DiscordNotLinked,
                DiscordNotLinked = true,
                DiscordName = ticket.DiscordName,
            };
        }
        else
        {
            account.DiscordName = ticket.DiscordName;
            result = Complete(account, r, settings, null);
        }
        // Single use: spent only by a login or registration that went through.
        if (result.Success) DeleteTicket(r.DiscordTicket);
        return result;
    }

    private static LauncherAuthResult Register(LauncherAuthRequest r, List<GameAccount> accounts, GameServerSettings settings,
        DiscordTicketRecord? discord)
    {
        if (settings.Maintenance)
            return Fail(AuthErrorCodes.Maintenance, MaintenanceText);
        string nick = r.Username.Trim();
        string? invalid = NickSymbols.Validate(nick);
        if (invalid != null)
            return Fail(AuthErrorCodes.NickInvalid, invalid);
        if (r.Faction != Earth && r.Faction != Pirates)
            return Fail("", $"Vyber si frakci {Earth}, nebo {Pirates}.");
        if (discord == null && r.Password.Length < MinPasswordLength)
            return Fail("", $"Heslo musí mít aspoň {MinPasswordLength} znaků.");
        if (settings.RequireAcceptedTerms && r.AcceptedTerms.Length == 0)
            return Fail(AuthErrorCodes.TermsUpdateRequired, "Nejdřív je potřeba přijmout podmínky.");
        // Look-alike nicknames collide too (Unicode skeleton, e.g. "Pаvel" with a Cyrillic а = "Pavel").
        string skeleton = NickSymbols.Skeleton(nick);
        if (accounts.Any(a => a.Nickname.Equals(nick, StringComparison.OrdinalIgnoreCase)
                              || (skeleton.Length > 0 && NickSymbols.Skeleton(a.Nickname) == skeleton)))
            return Fail(AuthErrorCodes.NickTaken, "Tahle přezdívka je už obsazená.");

        var account = new GameAccount
        {
            Nickname = nick,
            Faction = r.Faction,
            AcceptedTerms = r.AcceptedTerms,
            DiscordId = discord?.DiscordId ?? "",
            DiscordName = discord?.DiscordName ?? "",
            CreatedUnix = Now(),
        };
        if (discord == null) SetPassword(account, r.Password);
        accounts.Add(account);
        return Complete(account, r, settings, null);
    }

    /// <summary>The account is known: ban and launch-ticket checks, then the session.</summary>
    private static LauncherAuthResult Complete(GameAccount account, LauncherAuthRequest r, GameServerSettings settings,
        string? sameToken)
    {
        long now = Now();
        if (r.DeviceId.Length > 0 && !account.Devices.Contains(r.DeviceId)) account.Devices.Add(r.DeviceId);
        if (account.Banned)
            return Fail(AuthErrorCodes.Banned, BanText(account));

        string launchTicket = "";
        if (r.RequestLaunchTicket)
        {
            // Logging in works during maintenance; only playing waits for its end.
            if (settings.Maintenance && !account.MayPlayDuringMaintenance && !account.Admin)
                return Fail(AuthErrorCodes.Maintenance, MaintenanceText);
            if (account.Playing)
                return Fail(AuthErrorCodes.AlreadyConnected, "Tvůj účet je právě ve hře na jiném zařízení.");
            launchTicket = RandomToken(32);
            account.LastLaunchTicket = launchTicket;
            account.LastLaunchTicketUnix = now;
        }

        foreach (var expired in account.Sessions.Where(s => s.Value <= now).ToList()) account.Sessions.Remove(expired.Key);
        string token = sameToken ?? RandomToken(32);
        if (sameToken == null) account.Sessions[token] = now + settings.SessionLifetimeSeconds;
        return new LauncherAuthResult
        {
            Success = true,
            SessionToken = token,
            LaunchTicket = launchTicket,
            Nickname = account.Nickname,
        };
    }

    /// <summary>Heading, then "Důvod: reason" on its own line (what the launcher's ShowBanReason splits).</summary>
    public static string BanText(GameAccount account) =>
        account.BanReason.Length > 0 ? $"{BanHeading}\nDůvod: {account.BanReason}" : BanHeading;

    private static LauncherAuthResult Fail(string code, string message) =>
        new() { Success = false, ErrorCode = code, ErrorMessage = message };

    private static GameAccount? Find(List<GameAccount> accounts, string nick) =>
        accounts.FirstOrDefault(a => a.Nickname.Equals(nick.Trim(), StringComparison.OrdinalIgnoreCase));

    private bool IsRateLimited(string key)
    {
        if (!failures.TryGetValue(key, out var times)) return false;
        times.RemoveAll(t => DateTimeOffset.UtcNow - t > FailureWindow);
        return times.Count >= MaxFailures;
    }

    private void RecordFailure(IEnumerable<string> keys)
    {
        foreach (string key in keys)
        {
            if (!failures.TryGetValue(key, out var times)) failures[key] = times = new List<DateTimeOffset>();
            times.Add(DateTimeOffset.UtcNow);
        }
    }

    private static void SetPassword(GameAccount account, string password)
    {
        byte[] salt = RandomNumberGenerator.GetBytes(16);
        account.PasswordSalt = Convert.ToBase64String(salt);
        account.PasswordHash = Convert.ToBase64String(
            Rfc2898DeriveBytes.Pbkdf2(password, salt, HashIterations, HashAlgorithmName.SHA256, 32));
    }

    private static bool VerifyPassword(GameAccount account, string password)
    {
        byte[] expected = Convert.FromBase64String(account.PasswordHash);
        byte[] actual = Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(account.PasswordSalt),
            HashIterations, HashAlgorithmName.SHA256, expected.Length);
        return CryptographicOperations.FixedTimeEquals(expected, actual);
    }

    /// <summary>PKCE: the ticket was issued for base64url(SHA-256(verifier)).</summary>
    private static bool ChallengeMatches(string challenge, string verifier) =>
        verifier.Length > 0 && CryptographicOperations.FixedTimeEquals(
            Encoding.ASCII.GetBytes(Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)))),
            Encoding.ASCII.GetBytes(challenge));

    private DiscordTicketRecord? LoadTicket(string ticket)
    {
        // Only ticket-shaped names reach the file system.
        if (!TicketPattern.IsMatch(ticket)) return null;
        try
        {
            return Load<DiscordTicketRecord>(Path.Combine(TicketDir, ticket + ".json"));
        }
        catch (Exception e) when (e is IOException or JsonException)
        {
            return null;
        }
    }

    private void DeleteTicket(string ticket)
    {
        if (TicketPattern.IsMatch(ticket)) File.Delete(Path.Combine(TicketDir, ticket + ".json"));
    }

    private List<GameAccount> LoadAccounts() => Load<List<GameAccount>>(AccountsPath) ?? new List<GameAccount>();
    private GameServerSettings LoadSettings() => Load<GameServerSettings>(SettingsPath) ?? new GameServerSettings();

    private static T? Load<T>(string path) where T : class =>
        File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Json) : null;

    private static void Save<T>(string path, T value)
    {
        // Written beside and renamed over, so a reader in another process never sees half a file.
        string temp = $"{path}.{Guid.NewGuid():N}.tmp";
        File.WriteAllText(temp, JsonSerializer.Serialize(value, Json));
        File.Move(temp, path, overwrite: true);
    }

    private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    private static string RandomToken(int bytes) => Base64Url(RandomNumberGenerator.GetBytes(bytes));

    private static string Base64Url(byte[] data) =>
        Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
