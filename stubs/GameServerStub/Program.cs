// Stands in for the game server: serves the launcher's TLS endpoint (GameServer) from its own account store
// (GameServerStore), and edits that store from the command line, also while a server is running.
using AldeNia.Stubs;

const string usage = """
    GameServerStub [--data DIR] [--port N]             serve on 127.0.0.1:N (default 7777), data in DIR (default ./stub-data)
    GameServerStub [--data DIR] ban NICK REASON...     ban the account; REASON is shown after "Důvod: "
    GameServerStub [--data DIR] unban NICK
    GameServerStub [--data DIR] maintenance on [MINUTES] | off
    GameServerStub [--data DIR] allow NICK [off]       the account may play during maintenance
    GameServerStub [--data DIR] admin NICK [off]
    GameServerStub [--data DIR] counters REGISTERED ONLINE   offsets added to the real counts
    GameServerStub [--data DIR] playing NICK on|off    flag the account as in the game elsewhere
    GameServerStub [--data DIR] expire NICK            expire all the account's sessions
    GameServerStub [--data DIR] show [NICK]            print settings, or one account
    """;

string dataDir = "stub-data";
int port = 7777;
var rest = new List<string>();
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--data" && i + 1 < args.Length) dataDir = args[++i];
    else if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out int p)) { port = p; i++; }
    else if (args[i] is "-h" or "--help") { Console.WriteLine(usage); return 0; }
    else rest.Add(args[i]);
}

if (rest.Count == 0)
{
    await using var server = new GameServer(dataDir, port) { Log = line => Console.WriteLine($"{DateTime.Now:HH:mm:ss} {line}") };
    server.Start();
    Console.WriteLine($"Game server stand-in on 127.0.0.1:{server.Port} (TLS for {GameServer.HostName}), data in {server.DataDir}");
    Console.WriteLine($"CA for the launcher: SSL_CERT_FILE={server.CaPemPath}");
    var stop = new TaskCompletionSource();
    Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
    AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.TrySetResult();
    await stop.Task;
    return 0;
}

var store = new GameServerStore(dataDir);
bool usageShown = false;
string command = rest[0];
string nick = rest.Count > 1 ? rest[1] : "";
bool ok = command switch
{
    "ban" when rest.Count >= 3 => store.Ban(nick, string.Join(' ', rest.Skip(2))),
    "unban" when rest.Count == 2 => store.Unban(nick),
    "allow" when rest.Count is 2 or 3 => store.Allow(nick, rest.Count == 2 || rest[2] != "off"),
    "admin" when rest.Count is 2 or 3 => store.MakeAdmin(nick, rest.Count == 2 || rest[2] != "off"),
    "playing" when rest.Count == 3 && rest[2] is "on" or "off" => store.SetPlaying(nick, rest[2] == "on"),
    "expire" when rest.Count == 2 => store.ExpireSessions(nick),
    "maintenance" when rest.Count == 3 && rest[1] == "on" && int.TryParse(rest[2], out int minutes) => Run(() => store.SetMaintenance(true, minutes)),
    "maintenance" when rest.Count == 2 && rest[1] is "on" or "off" => Run(() => store.SetMaintenance(rest[1] == "on")),
    "counters" when rest.Count == 3 && int.TryParse(rest[1], out int registered) && int.TryParse(rest[2], out int online)
        => Run(() => store.SetCounters(registered, online)),
    "show" when rest.Count == 1 => Print(store.Settings()),
    "show" when rest.Count == 2 => store.FindAccount(nick) is { } account && Print(account),
    _ => Usage(),
};
if (!ok && !usageShown) Console.Error.WriteLine($"No account '{nick}' in {store.AccountsPath}.");
return ok ? 0 : 1;

static bool Run(Action action)
{
    action();
    return true;
}

static bool Print(object value)
{
    Console.WriteLine(System.Text.Json.JsonSerializer.Serialize(value, new System.Text.Json.JsonSerializerOptions
    {
        WriteIndented = true,
        PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase,
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    }));
    return true;
}

bool Usage()
{
    usageShown = true;
    Console.Error.WriteLine(usage);
    return false;
}
