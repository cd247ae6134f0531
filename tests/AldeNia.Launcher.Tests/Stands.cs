using Avalonia.Threading;
using AldeNia.Stubs;

namespace AldeNia.Launcher.Tests;

/// <summary>The stand-in servers, started once for the whole run, and the launcher pointed at them through
/// its settings.</summary>
internal static class Stands
{
    public const string Root = "/tmp/aldenia-tests";
    private static GameServer? game;
    private static LoginServer? login;
    private static UpdateSite? site;

    public static GameServer Game { get { Start(); return game!; } }
    public static LoginServer Login { get { Start(); return login!; } }

    /// <summary>A login service of its own for one test, on the shared ticket store.</summary>
    public static LoginServer NewLogin()
    {
        Start();
        Task.Run(() =>
        {
            login!.Dispose();
            login = new LoginServer(game!.DataDir);
            login.Start();
        }).Wait();
        Environment.SetEnvironmentVariable("ALDENIA_LOGIN_URL", login!.BaseUrl);
        return login;
    }
    public static UpdateSite Site { get { Start(); return site!; } }

    private static void Start()
    {
        // Started off the window's thread, so the servers' loops never wait for its dispatcher.
        if (game == null)
            Task.Run(StartServers).Wait();
    }

    private static void StartServers()
    {
        if (Directory.Exists(Root)) Directory.Delete(Root, true);
        string data = Path.Combine(Root, "game-server");
        game = new GameServer(data);
        game.Start();
        login = new LoginServer(data);
        login.Start();
        Environment.SetEnvironmentVariable("ALDENIA_GAME_SERVER", "127.0.0.1");
        Environment.SetEnvironmentVariable("ALDENIA_GAME_PORT", game.Port.ToString());
        Environment.SetEnvironmentVariable("ALDENIA_LOGIN_URL", login.BaseUrl);
        site = new UpdateSite(Path.Combine(Root, "site"));
        CopyGame(site.GameDir);
        site.BuildGame("1.0.0", OperatingSystem.IsWindows() ? "GameStub.exe" : "GameStub");
        site.Start();
        Environment.SetEnvironmentVariable("ALDENIA_UPDATE_URL", site.BaseUrl);
        Environment.SetEnvironmentVariable("ALDENIA_UPDATE_KEY", site.PublicKey);
        // The stand-in game ends by itself a moment after it starts.
        Environment.SetEnvironmentVariable("ALDENIA_GAME_SECONDS", "1");
        // The launcher sends the accepted terms with every login, as after setup.
        Installer.RecordTermsAccepted();
    }

    /// <summary>The stand-in game's build output, as the folder the site serves.</summary>
    private static void CopyGame(string target)
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "AldeNia.sln"))) dir = Path.GetDirectoryName(dir)!;
        string build = Directory.GetFiles(Path.Combine(dir, "stubs", "GameStub", "bin"), "GameStub.dll", SearchOption.AllDirectories)
            .Select(Path.GetDirectoryName).OrderByDescending(d => File.GetLastWriteTimeUtc(Path.Combine(d!, "GameStub.dll"))).First()!;
        Directory.CreateDirectory(target);
        foreach (string file in Directory.GetFiles(build).Where(f => Path.GetFileName(f).StartsWith("GameStub")))
            File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
    }

    /// <summary>A registered account, logged in and remembered as after the login form.</summary>
    public static async Task<string> LogInAsync()
    {
        string nick = await RegisterAsync();
        var login = await GameServerClient.LauncherAuthAsync(new() { Username = nick, Password = "secret1" }, default);
        LauncherSession.Set(login.SessionToken, nick, true);
        return nick;
    }

    /// <summary>Lets the window's dispatcher run until the condition holds.</summary>
    public static async Task Until(Func<bool> condition, int seconds = 20)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(50);
        }
    }

    private static int accounts;

    /// <summary>A new account registered through the launcher's own client; returns its nickname.</summary>
    public static async Task<string> RegisterAsync(string password = "secret1", string faction = "ZEMĚ")
    {
        string nick = "Pilot" + Environment.ProcessId % 1000 + "x" + ++accounts;
        _ = Game;
        var result = await GameServerClient.LauncherAuthAsync(new() { Username = nick, Password = password, IsRegister = true, Faction = faction }, default);
        Assert.True(result.Success, result.ErrorMessage);
        return nick;
    }
}
