// Stands in for the Discord login service (ALDENIA_LOGIN_URL, by default https://login-server.example/discord).
// GET /start?s=<state>&c=<PKCE challenge>&r=lb:<port> shows a page where a "Discord name" is typed in place of
// signing in to Discord; /authorize makes the Discord identity (the same name always gives the same id), records
// a ticket for the game server in <data>/discord-tickets/<ticket>.json and redirects the browser to the
// launcher's loopback http://127.0.0.1:<port>/discord?s=<state>&t=<ticket>, or with e=denied on Cancel.
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Web;

namespace AldeNia.Stubs;

public sealed class LoginServer : IDisposable
{
    private static readonly Regex StatePattern = new("^[A-Za-z0-9_-]{1,256}$");
    // base64url(SHA-256(verifier)) without padding is always 43 characters.
    private static readonly Regex ChallengePattern = new("^[A-Za-z0-9_-]{43}$");
    private static readonly Regex ReturnPattern = new("^lb:([0-9]{1,5})$");
    private static readonly Regex HiddenField = new("<input type=\"hidden\" name=\"([a-z]+)\" value=\"([^\"]*)\">");
    private static readonly JsonSerializerOptions Json = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    private readonly HttpListener listener = new();
    private Task? serveLoop;

    public LoginServer(string dataDir, int port = 0)
    {
        DataDir = Path.GetFullPath(dataDir);
        Port = port != 0 ? port : FreeLoopbackPort();
        listener.Prefixes.Add($"http://127.0.0.1:{Port}/discord/");
    }

    public string DataDir { get; }
    public int Port { get; }
    /// <summary>The value for ALDENIA_LOGIN_URL.</summary>
    public string BaseUrl => $"http://127.0.0.1:{Port}/discord";
    /// <summary>Shared with the game server stand-in, which checks and spends the tickets.</summary>
    public string TicketDir => Path.Combine(DataDir, "discord-tickets");
    public Action<string>? Log { get; set; }

    public void Start()
    {
        Directory.CreateDirectory(TicketDir);
        listener.Start();
        serveLoop = ServeAsync();
    }

    public void Dispose()
    {
        if (listener.IsListening) listener.Stop();
        listener.Close();
        try
        {
            serveLoop?.Wait(TimeSpan.FromSeconds(5));
        }
        catch (AggregateException)
        {
        }
    }

    /// <summary>
    /// Does what the player does in the browser: opens <paramref name="startUrl"/> (the URL the launcher
    /// opened), submits the form with <paramref name="discordName"/> and follows the redirect to the
    /// launcher's loopback. Returns the ticket.
    /// </summary>
    public async Task<string> AuthorizeAsync(string startUrl, string discordName, CancellationToken ct = default)
    {
        Uri loopback = await SubmitAsync(startUrl, discordName, "authorize", ct);
        return HttpUtility.ParseQueryString(loopback.Query)["t"] ?? "";
    }

    /// <summary>The same with the Cancel button: the loopback gets e=denied.</summary>
    public Task DenyAsync(string startUrl, CancellationToken ct = default) => SubmitAsync(startUrl, "", "cancel", ct);

    /// <summary>The Discord id of a name: a stable 18-digit number, so the same name is the same identity.</summary>
    public static string DiscordIdFor(string name)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("discord:" + name.Trim().ToLowerInvariant()));
        ulong value = BitConverter.ToUInt64(hash, 0) % 900_000_000_000_000_000UL;
        return (value + 100_000_000_000_000_000UL).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    private async Task<Uri> SubmitAsync(string startUrl, string discordName, string action, CancellationToken ct)
    {
        using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        string page = await http.GetStringAsync(startUrl, ct);
        var fields = HiddenField.Matches(page).ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        fields["name"] = discordName;
        fields["action"] = action;
        using HttpResponseMessage answer = await http.PostAsync(new Uri(new Uri(startUrl), "authorize"),
            new FormUrlEncodedContent(fields), ct);
        Uri? location = answer.Headers.Location;
        if (answer.StatusCode != HttpStatusCode.Redirect || location == null || location.Host != "127.0.0.1")
            throw new InvalidOperationException($"The login page answered {(int)answer.StatusCode} instead of a redirect to the launcher.");
        // The browser then loads the launcher's loopback page.
        using HttpResponseMessage callback = await http.GetAsync(location, ct);
        return location;
    }

    private async Task ServeAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception e) when (e is HttpListenerException or ObjectDisposedException or InvalidOperationException)
            {
                // Stopped; otherwise only one connection failed, and the service goes on.
                if (!listener.IsListening) return;
                continue;
            }
            // Each request on its own, so one that stalls does not hold up the next.
            _ = Task.Run(() => ServeOneAsync(context));
        }
    }

    private async Task ServeOneAsync(HttpListenerContext context)
    {
        try
        {
            await HandleAsync(context);
        }
        catch (Exception e)
        {
            // One bad request must not stop the service.
            Log?.Invoke("request failed: " + e.Message);
        }
        finally
        {
            context.Response.Close();
        }
    }

    private async Task HandleAsync(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        string path = request.Url!.AbsolutePath.TrimEnd('/');
        NameValueCollection fields = request.QueryString;
        if (request.HttpMethod == "POST")
        {
            using var body = new StreamReader(request.InputStream, Encoding.UTF8);
            fields = HttpUtility.ParseQueryString(await body.ReadToEndAsync());
        }
        string state = fields["s"] ?? "", challenge = fields["c"] ?? "", returnTo = fields["r"] ?? "";
        Match back = ReturnPattern.Match(returnTo);
        bool valid = StatePattern.IsMatch(state) && ChallengePattern.IsMatch(challenge) && back.Success
                     && int.Parse(back.Groups[1].Value) is > 0 and <= 65535;

        if (path is not ("/discord/start" or "/discord/authorize"))
        {
            await WriteAsync(response, 404, Page("Nenalezeno", "<p>Tahle stránka tu není.</p>"));
            return;
        }
        if (!valid)
        {
            Log?.Invoke($"{request.HttpMethod} {path}: invalid request");
            await WriteAsync(response, 400, Page("Neplatný požadavek", "<p>Spusť přihlášení znovu z launcheru.</p>"));
            return;
        }
        if (path == "/discord/start" || (request.HttpMethod != "POST" && fields["action"] == null))
        {
            await WriteAsync(response, 200, Form(state, challenge, returnTo, ""));
            return;
        }

        // Only the launcher's loopback on this machine is ever a redirect target.
        string target = $"http://127.0.0.1:{back.Groups[1].Value}/discord?s={Uri.EscapeDataString(state)}";
        if (fields["action"] == "cancel")
        {
            Log?.Invoke("denied");
            Redirect(response, target + "&e=denied");
            return;
        }
        string name = (fields["name"] ?? "").Trim();
        if (name.Length < 2 || name.Length > 32)
        {
            await WriteAsync(response, 200, Form(state, challenge, returnTo, "Jméno na Discordu musí mít 2-32 znaků."));
            return;
        }

        string ticket = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        var record = new TicketRecord
        {
            Ticket = ticket,
            Challenge = challenge,
            DiscordId = DiscordIdFor(name),
            DiscordName = name,
            CreatedUnix = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
        };
        Directory.CreateDirectory(TicketDir);
        string file = Path.Combine(TicketDir, ticket + ".json");
        await File.WriteAllTextAsync(file + ".tmp", JsonSerializer.Serialize(record, Json));
        File.Move(file + ".tmp", file, overwrite: true);
        Log?.Invoke($"authorized {name} ({record.DiscordId}), ticket {ticket[..6]}…");
        Redirect(response, target + "&t=" + ticket);
    }

    private static void Redirect(HttpListenerResponse response, string location)
    {
        response.StatusCode = 302;
        response.RedirectLocation = location;
        response.Headers["Cache-Control"] = "no-store";
    }

    private static async Task WriteAsync(HttpListenerResponse response, int status, string html)
    {
        byte[] body = Encoding.UTF8.GetBytes(html);
        response.StatusCode = status;
        response.ContentType = "text/html; charset=utf-8";
        response.Headers["Cache-Control"] = "no-store";
        response.ContentLength64 = body.Length;
        await response.OutputStream.WriteAsync(body);
    }

    private static string Form(string state, string challenge, string returnTo, string error)
    {
        string Hidden(string name, string value) =>
            $"<input type=\"hidden\" name=\"{name}\" value=\"{WebUtility.HtmlEncode(value)}\">";
        return Page("Přihlášení přes Discord",
            "<p>AldeNia chce znát tvůj účet na Discordu. (Náhrada Discordu: zadej jméno, stejné jméno je stejný účet.)</p>" +
            (error.Length > 0 ? $"<p class=\"error\">{WebUtility.HtmlEncode(error)}</p>" : "") +
            "<form method=\"post\" action=\"authorize\">" +
            Hidden("s", state) + Hidden("c", challenge) + Hidden("r", returnTo) +
            "<label>Jméno na Discordu <input name=\"name\" maxlength=\"32\" required autofocus></label>" +
            "<div><button name=\"action\" value=\"authorize\">Autorizovat</button> " +
            "<button name=\"action\" value=\"cancel\" formnovalidate>Zrušit</button></div></form>");
    }

    private static string Page(string title, string body) =>
        "<!doctype html><html lang=\"cs\"><head><meta charset=\"utf-8\"><title>" + title +
        "</title><style>body{font-family:sans-serif;max-width:420px;margin:40px auto}.error{color:#c00}" +
        "label,div{display:block;margin:12px 0}</style></head><body><h1>" + title + "</h1>" +
        body + "</body></html>";

    private static int FreeLoopbackPort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>The ticket file the game server stand-in reads.</summary>
    private sealed class TicketRecord
    {
        public string Ticket { get; set; } = "";
        public string Challenge { get; set; } = "";
        public string DiscordId { get; set; } = "";
        public string DiscordName { get; set; } = "";
        public long CreatedUnix { get; set; }
    }
}
