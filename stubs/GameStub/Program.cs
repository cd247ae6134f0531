// Stands in for the game: the program the update site serves as the build's exe and the launcher starts
// (GameUpdater.LaunchGame). It shows what the launcher handed it through its environment (launch ticket,
// heartbeat file, language), appends one JSON line about it to game-run.log beside itself, waits and
// exits 0.
//   GameStub [--seconds N] [--stay] [--set-language CODE]
//   env ALDENIA_GAME_SECONDS=N or "stay", ALDENIA_GAME_SET_LANGUAGE=CODE (the launcher passes no arguments)
using System.Text.Json;

string? ticket = Environment.GetEnvironmentVariable("ALDENIA_LAUNCH_TICKET");
string? heartbeat = Environment.GetEnvironmentVariable("ALDENIA_LAUNCHER_HEARTBEAT");
string? language = Environment.GetEnvironmentVariable("ALDENIA_LANGUAGE");
string? languageFile = Environment.GetEnvironmentVariable("ALDENIA_LANGUAGE_FILE");

string wait = Environment.GetEnvironmentVariable("ALDENIA_GAME_SECONDS") is { Length: > 0 } fromEnv ? fromEnv : "3";
string? setLanguage = Environment.GetEnvironmentVariable("ALDENIA_GAME_SET_LANGUAGE");
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--stay")
        wait = "stay";
    else if (args[i] == "--seconds" && i + 1 < args.Length)
        wait = args[++i];
    else if (args[i] == "--set-language" && i + 1 < args.Length)
        setLanguage = args[++i];
}

bool heartbeatExists = heartbeat is { Length: > 0 } && File.Exists(heartbeat);
string? heartbeatContent = heartbeatExists ? ReadShared(heartbeat!) : null;

Console.WriteLine("AldeNia stand-in game started.");
Console.WriteLine($"  launch ticket: {ticket ?? "(none)"}");
Console.WriteLine($"  heartbeat: {heartbeat ?? "(none)"} {(heartbeatExists ? "exists: " + heartbeatContent : "(missing)")}");
Console.WriteLine($"  language: {language ?? "(none)"}, file {languageFile ?? "(none)"}");

// A language chosen in the game goes back to the launcher through its language file.
if (setLanguage is { Length: > 0 } && languageFile is { Length: > 0 })
{
    File.WriteAllText(languageFile, setLanguage);
    Console.WriteLine($"  language set to {setLanguage}");
}

var line = new Dictionary<string, object?>
{
    ["time"] = DateTime.UtcNow.ToString("O"),
    ["pid"] = Environment.ProcessId,
    ["ticket"] = ticket,
    ["heartbeat"] = heartbeat,
    ["heartbeat_exists"] = heartbeatExists,
    ["heartbeat_content"] = heartbeatContent,
    ["language"] = language,
    ["language_file"] = languageFile,
    ["set_language"] = setLanguage,
    ["cwd"] = Environment.CurrentDirectory,
    ["args"] = args,
};
File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "game-run.log"), JsonSerializer.Serialize(line) + "\n");

if (wait == "stay")
{
    Console.WriteLine("Staying until killed or stdin closes.");
    // A launcher with no terminal hands down /dev/null, whose end comes at once, so only the end of a
    // terminal or a pipe stops the stay; otherwise only a kill does.
    string? stdin = OperatingSystem.IsLinux() ? new FileInfo("/proc/self/fd/0").LinkTarget : null;
    if (!Console.IsInputRedirected || stdin?.StartsWith("pipe:", StringComparison.Ordinal) == true)
        Console.In.ReadToEnd();
    else
        Thread.Sleep(Timeout.Infinite);
}
else
{
    Thread.Sleep(TimeSpan.FromSeconds(double.TryParse(wait, System.Globalization.CultureInfo.InvariantCulture, out double seconds) ? Math.Max(0, seconds) : 3));
}
Console.WriteLine("AldeNia stand-in game exits.");
return 0;

// The launcher rewrites the heartbeat every 2 s, so the file is read without locking it out.
static string ReadShared(string path)
{
    using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
    using var reader = new StreamReader(stream);
    return reader.ReadToEnd().Trim();
}
