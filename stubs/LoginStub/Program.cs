// Stands in for the Discord login service: serves LoginServer until Ctrl+C.
using AldeNia.Stubs;

string dataDir = "stub-data";
int port = 7780;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--data" && i + 1 < args.Length) dataDir = args[++i];
    else if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out int p)) { port = p; i++; }
    else
    {
        Console.Error.WriteLine("LoginStub [--data DIR] [--port N]    serve http://127.0.0.1:N/discord/ (default 7780), tickets in DIR/discord-tickets (default ./stub-data)");
        return args[i] is "-h" or "--help" ? 0 : 1;
    }
}

using var server = new LoginServer(dataDir, port) { Log = line => Console.WriteLine($"{DateTime.Now:HH:mm:ss} {line}") };
server.Start();
Console.WriteLine($"Discord login stand-in: ALDENIA_LOGIN_URL={server.BaseUrl}  (tickets in {server.TicketDir})");
var stop = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.TrySetResult();
await stop.Task;
return 0;
