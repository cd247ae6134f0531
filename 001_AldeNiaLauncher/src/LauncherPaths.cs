using System.Runtime.InteropServices;

namespace AldeNia.Launcher;

/// <summary>
/// Where the launcher keeps its data and the game, and which servers it talks to. The servers'
/// addresses can be pointed elsewhere through environment variables, read only here.
/// </summary>
internal static class LauncherPaths
{
    /// <summary>"--portable" keeps every file beside the launcher instead of in the user's data folder.</summary>
    private static readonly bool Portable = Environment.GetCommandLineArgs().Contains("--portable");

    public static string DataRoot => Portable
        ? Path.Combine(AppContext.BaseDirectory, "AldeNiaData")
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolderOption.DoNotVerify), "AldeNia");

    public static string DefaultGameDir => Path.Combine(DataRoot, "Game");

    private static string GameDirFile => Path.Combine(DataRoot, "game_dir.txt");

    /// <summary>The folder chosen at setup, else the default one.</summary>
    public static string GameDir
    {
        get
        {
            try
            {
                string saved = File.Exists(GameDirFile) ? File.ReadAllText(GameDirFile).Trim() : string.Empty;
                if (saved.Length > 0) return saved;
            }
            catch (Exception) { }
            return DefaultGameDir;
        }
        set
        {
            Directory.CreateDirectory(DataRoot);
            File.WriteAllText(GameDirFile, value);
        }
    }

    /// <summary>Inside the game folder; its presence marks the folder as the launcher's own.</summary>
    public static string LauncherDataDir => Path.Combine(GameDir, ".launcher");
    public static string StatePath => Path.Combine(LauncherDataDir, "state.json");
    public static string HeartbeatPath => Path.Combine(LauncherDataDir, "heartbeat");
    public static string StagingDir => Path.Combine(LauncherDataDir, "staging");
    public static string LauncherPathMarker => Path.Combine(LauncherDataDir, "launcher_path.txt");

    public static string Platform => OperatingSystem.IsWindows() ? "windows" : OperatingSystem.IsMacOS() ? "macos" : "linux";

    /// <summary>One launcher build per system and processor, e.g. "linux-x64".</summary>
    public static string LauncherChannel => Platform + "-" + RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();

    // --- Servers ---

    private static string Setting(string name, string fallback)
    {
        string? value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
    }

    /// <summary>The update site: game manifest and blobs, required version, launcher builds, news.</summary>
    public static string UpdateBaseUrl => Setting("ALDENIA_UPDATE_URL", "https://updates.example").TrimEnd('/');

    /// <summary>Public key (base64 SubjectPublicKeyInfo, ECDSA P-256) that the update site signs with.</summary>
    public static string UpdateSigningKey => Setting("ALDENIA_UPDATE_KEY",
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEJULBsV1hkWFOWtczlTV97TtU0/4rsJ5tp61KEC08Ph4uMvbg7DI5njdcenZ2AgNyJlDHxu1TyUSto55UjCCijA==");

    public static string ManifestUrl => UpdateBaseUrl + "/game/manifest.json";
    public static string RequiredVersionUrl => UpdateBaseUrl + "/game/required.json";
    public static string BlobUrl(string hash) => UpdateBaseUrl + "/game/blobs/" + hash;
    public static string LauncherUrl => UpdateBaseUrl + "/launcher/";
    public static string NewsUrl => UpdateBaseUrl + "/news.json";

    /// <summary>The Discord login service that hands out tickets.</summary>
    public static string DiscordLoginUrl => Setting("ALDENIA_LOGIN_URL", "https://login-server.example/discord").TrimEnd('/');

    /// <summary>The game server's fixed address; its certificate is still checked for its name.</summary>
    public static string GameServerAddress => Setting("ALDENIA_GAME_SERVER", "203.0.113.10");
    public static int GameServerPort => int.TryParse(Setting("ALDENIA_GAME_PORT", "7777"), out int port) ? port : 7777;
}
