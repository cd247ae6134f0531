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

    public static GameServer Game { get { Start(); return game!; } }
    public static LoginServer Login { get { Start(); return login!; } }

    private static void Start()
    {
        if (game == null)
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
            // The launcher sends the accepted terms with every login, as after setup.
            Installer.RecordTermsAccepted();
        }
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
