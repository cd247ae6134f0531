/*
 * Runs the launcher window and GameServerClient against the server held by Stands.Game. It covers
 * the status and counters, password login and remembered sessions, expired sessions, registration,
 * bans, maintenance, rate limiting, the login migration and the private rules that classify auth
 * failures. Window tests go through Open, which reads Stands.Game first and passes --portable.
 * Server-only checks send one LauncherAuthRequest through Auth. Maintenance, bans and the
 * game-port environment variable are changed inside tests and set back afterwards, some of them in
 * finally, so other tests meet the usual server. Private MainWindow rules are reached through
 * Invoke, which picks the method by its name and its exact argument types.
 */
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using AldeNia.Launcher;
using AldeNia.Shared.Protocol;
using AldeNia.Stubs;

namespace AldeNia.Launcher.Tests;

/// <summary>The jobs that run against the game-server stand-in, through the window as the program opens it.</summary>
public class ServerJobsTests
{
    private static MainWindow Open(params string[] args)
    {
        _ = Stands.Game;
        var window = new MainWindow(["--portable", .. args]);
        window.Show();
        return window;
    }

    private static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    /// <summary>Five clicks on the version text unlock the manual login fields.</summary>
    private static void Unlock(MainWindow window)
    {
        // Maps the point 4,4 inside the version text to window coordinates so the headless mouse
        // presses land on that text; the ! assumes it is inside the window.
        Point at = window.LauncherVersionText.TranslatePoint(new Point(4, 4), window)!.Value;
        for (int i = 0; i < 5; i++)
        {
            window.MouseDown(at, MouseButton.Left);
            window.MouseUp(at, MouseButton.Left);
        }
    }

    /// <summary>
    /// default sends CancellationToken.None, so the request is never cancelled from here.
    /// </summary>
    private static Task<LauncherAuthResult> Auth(LauncherAuthRequest request) => GameServerClient.LauncherAuthAsync(request, default);

    [AvaloniaFact]
    public async Task StatusDotAndLiveCountersShowTheServer()
    {
        LauncherSession.Forget();
        // The shown numbers add the real store to these counters: online is 3 plus the playing
        // accounts, and registered is 1200 plus the accounts, which the pattern allows from 1200
        // to 1299.
        Stands.Game.Store.SetCounters(1200, 3);
        var window = Open();
        await Stands.Until(() => window.ServerStateText.Text == T.Online.ToString() && window.StatsCard.IsVisible);
        await Stands.Until(() => window.OnlineText.Text == (3 + Stands.Game.Store.Accounts().Count(a => a.Playing)).ToString());
        Assert.Equal(T.Online.ToString(), window.ServerListStateText.Text);
        // Thousands are grouped with a space whatever the culture.
        await Stands.Until(() => System.Text.RegularExpressions.Regex.IsMatch(window.RegisteredText.Text ?? "", @"^1 2\d\d$"));
        window.Close();

        // Maintenance is on only for the probe and off again before the assertion, so a failed
        // assertion does not leave it on.
        Stands.Game.Store.SetMaintenance(true, 30);
        var status = await GameServerClient.ProbeAsync(default);
        Stands.Game.Store.SetMaintenance(false);
        Assert.True(status is { Online: true, Maintenance: true } && status.MaintenanceEndUnixSeconds > 0);

        // No server answers on port 1, so the probe reports offline; the real port is restored
        // before asserting.
        Environment.SetEnvironmentVariable("ALDENIA_GAME_PORT", "1");
        var offline = await GameServerClient.ProbeAsync(default);
        Environment.SetEnvironmentVariable("ALDENIA_GAME_PORT", Stands.Game.Port.ToString());
        Assert.False(offline.Online);
    }

    [AvaloniaFact]
    public async Task PasswordLoginRemembersTheSessionAndReloginsSilently()
    {
        string nick = await Stands.RegisterAsync();
        LauncherSession.Forget();
        var window = Open();
        await Stands.Until(() => window.LoginView.IsVisible);
        Assert.False(window.NickBox.Focusable);
        Unlock(window);
        Assert.True(window.NickBox.Focusable);

        // The form's own checks come before any request.
        window.NickBox.Text = "ab";
        window.PasswordBox.Text = "secret1";
        Click(window.LoginSubmitButton);
        Assert.Equal(T.NickMin.ToString(), window.LoginStatusText.Text);
        window.NickBox.Text = nick;
        window.PasswordBox.Text = "wrong-one";
        Click(window.LoginSubmitButton);
        // Waits for a status that is neither empty nor the in-progress text, which is the server's
        // refusal of the wrong password.
        await Stands.Until(() => window.LoginStatusText.Text is { Length: > 0 } text && text != T.LoggingIn.ToString());
        Assert.False(window.AccountRow.IsVisible);

        window.PasswordBox.Text = "secret1";
        Click(window.LoginSubmitButton);
        await Stands.Until(() => window.AccountRow.IsVisible && window.StatusView.IsVisible);
        Assert.Equal(nick, window.AccountText.Text);
        window.Close();

        // The remembered token logs in again without the form.
        Assert.True(File.Exists(Path.Combine(LauncherPaths.DataRoot, "session.dat")));
        var again = Open();
        await Stands.Until(() => again.AccountRow.IsVisible && again.AccountRankGroup.IsVisible);
        Assert.False(again.LoginView.IsVisible);
        Assert.Equal(GameTermsRank0, again.AccountRankText.Text);

        // Logout goes back to the form.
        Click(again.LogoutButton);
        await Stands.Until(() => again.LoginView.IsVisible);
        Assert.False(LauncherSession.IsLoggedIn);
        again.Close();
    }

    private static string GameTermsRank0 => AldeNia.Shared.Localization.GameTerms.RankName(0).ToString();

    [AvaloniaFact]
    public async Task ExpiredSessionReturnsToTheLoginFormWithItsMessage()
    {
        string nick = await Stands.RegisterAsync();
        var login = await Auth(new() { Username = nick, Password = "secret1" });
        // A valid token is stored as the remembered session, then expired on the server, so the
        // window's silent login must fail with the expired text.
        LauncherSession.Set(login.SessionToken, nick, true);
        Stands.Game.Store.ExpireSessions(nick);
        var window = Open();
        await Stands.Until(() => window.LoginView.IsVisible);
        Assert.Equal(T.TokenExpired.ToString(), window.LoginStatusText.Text);
        Assert.False(LauncherSession.IsLoggedIn);
        window.Close();
    }

    [AvaloniaFact]
    public async Task RegistrationWithFactionAndConsentCreatesTheAccount()
    {
        LauncherSession.Forget();
        var window = Open();
        await Stands.Until(() => window.LoginView.IsVisible);
        Unlock(window);
        Click(window.RegisterTabButton);
        // ProcessId % 10000 keeps the nick short but different per test process; process 123456
        // gives Nova3456.
        string nick = "Nova" + Environment.ProcessId % 10000;
        window.NickBox.Text = nick;
        window.PasswordBox.Text = "secret1";
        Click(window.LoginSubmitButton);
        // Submitting on the register tab opens the panel. Confirm is enabled only once both a
        // faction and the data consent are given.
        Assert.True(window.RegisterPanel.IsVisible);
        Assert.False(window.RegisterConfirmButton.IsEnabled);
        Click(window.FactionPirateButton);
        Assert.False(window.RegisterConfirmButton.IsEnabled);
        window.AcceptDataCheck.IsChecked = true;
        Assert.True(window.RegisterConfirmButton.IsEnabled);
        Click(window.RegisterConfirmButton);
        await Stands.Until(() => window.AccountRow.IsVisible && !window.RegisterPanel.IsVisible);
        // The pirate button stores the faction value checked here on the account.
        Assert.Equal("PIRÁTI", Stands.Game.Store.FindAccount(nick)!.Faction);
        window.Close();
    }

    [AvaloniaFact]
    public async Task BanShowsTheReasonCentredAndItsLiftRestartsTheFlow()
    {
        string nick = await Stands.LogInAsync();
        var window = Open();
        await Stands.Until(() => WindowTests.Label(window.ActionButton) == T.Play.ToString(), 60);
        // The variable is set before the click so the started game inherits it, and it is set to 1
        // again once the game is running.
        Environment.SetEnvironmentVariable("ALDENIA_GAME_SECONDS", "stay");
        Click(window.ActionButton);
        await Stands.Until(() => WindowTests.Label(window.ActionButton) == T.GameRunning.ToString(), 30);
        Environment.SetEnvironmentVariable("ALDENIA_GAME_SECONDS", "1");
        // A ban while the game runs switches the window to the banned status and hides the news
        // card.
        Stands.Game.Store.Ban(nick, "Cheating in the arena");
        await Stands.Until(() => window.StatusText.Text == T.AccessBanned.ToString() && !window.NewsCard.IsVisible, 30);
        // The ban view outlasts the game it interrupted.
        foreach (var game in System.Diagnostics.Process.GetProcessesByName("GameStub"))
            game.Kill();
        // A deadline two seconds ahead turns Stands.Until into a fixed pause.
        DateTime settled = DateTime.UtcNow.AddSeconds(2);
        await Stands.Until(() => DateTime.UtcNow > settled);
        Assert.Equal(T.UninstallGame.ToString(), WindowTests.Label(window.ActionButton));
        // DetailText is built from inline runs, the heading first and the reason second, and they
        // are compared in that order.
        var runs = window.DetailText.Inlines!.OfType<Run>().Select(r => r.Text).ToList();
        Assert.Equal([GameServerStore.BanHeading, "Cheating in the arena"], runs);
        window.Close();

        // The next start shows it again for this device, and its lift restarts the flow.
        window = Open();
        // A new window shows the ban again, and lifting it brings back the login view and the news
        // card.
        await Stands.Until(() => window.StatusText.Text == T.AccessBanned.ToString(), 30);
        Stands.Game.Store.Unban(nick);
        await Stands.Until(() => window.LoginView.IsVisible && window.NewsCard.IsVisible, 30);
        window.Close();
    }

    [AvaloniaFact]
    public async Task MaintenanceRefusesLaunchTicketsExceptForAllowedAccounts()
    {
        string nick = await Stands.RegisterAsync();
        string allowed = await Stands.RegisterAsync();
        Stands.Game.Store.Allow(allowed);
        Stands.Game.Store.SetMaintenance(true);
        try
        {
            // Password login itself still succeeds during maintenance; only the launch ticket is
            // refused.
            var login = await Auth(new() { Username = nick, Password = "secret1" });
            Assert.True(login.Success);
            var ticket = await Auth(new() { SessionToken = login.SessionToken, RequestLaunchTicket = true });
            Assert.Equal(AuthErrorCodes.Maintenance, ticket.ErrorCode);
            // IsLoginRejection returns false for the maintenance refusal, so it is not handled as
            // a rejected login.
            Assert.False(Invoke<bool>("IsLoginRejection", ticket));

            var allowedLogin = await Auth(new() { Username = allowed, Password = "secret1" });
            var allowedTicket = await Auth(new() { SessionToken = allowedLogin.SessionToken, RequestLaunchTicket = true });
            // The allowed account gets a ticket despite maintenance.
            Assert.True(allowedTicket.Success);
            Assert.NotEmpty(allowedTicket.LaunchTicket);
        }
        finally
        {
            // Turns maintenance off even when an assertion fails, so later tests do not meet it.
            Stands.Game.Store.SetMaintenance(false);
        }
    }

    [AvaloniaFact]
    public async Task TooManyFailedLoginsShowTheLauncherText()
    {
        // A server of its own, so the failures counted for this computer do not hold up other tests.
        await using var server = new GameServer(Stands.Game.DataDir);
        await Task.Run(server.Start);
        Environment.SetEnvironmentVariable("ALDENIA_GAME_PORT", server.Port.ToString());
        try
        {
            LauncherAuthResult last = new();
            // Seven attempts alternate between Nobody0 and Nobody1 (i % 2), so the limit is
            // reached even though no single name is tried seven times; only the last result is
            // checked.
            for (int i = 0; i < 7; i++)
                last = await Auth(new() { Username = "Nobody" + i % 2, Password = "whatever" });
            Assert.Equal(AuthErrorCodes.RateLimited, last.ErrorCode);
            // The refusal carries the launcher's own text, not just the code.
            Assert.Equal(T.TooManyAttempts.ToString(), last.ErrorMessage);
        }
        finally
        {
            Environment.SetEnvironmentVariable("ALDENIA_GAME_PORT", Stands.Game.Port.ToString());
        }
    }

    [AvaloniaFact]
    public async Task LoginMigrationRemovesTheGameOfAPlayerNeverLoggedIn()
    {
        LauncherSession.Forget();
        string game = Path.Combine(LauncherPaths.GameDir, "old.bin");
        Directory.CreateDirectory(LauncherPaths.GameDir);
        File.WriteAllText(game, "old build");
        // Size 9 is the length of "old build". The saved install state records the file as
        // installed.
        new InstallState { Version = "0.1", Exe = "old.bin", Files = { ["old.bin"] = new InstalledFile { Size = 9, Hash = "x" } } }.Save();
        string marker = Path.Combine(LauncherPaths.DataRoot, "login_migration.done");
        // With the marker removed, opening the window with no session runs the migration, which
        // deletes the game file and writes the marker again.
        File.Delete(marker);
        var window = Open();
        await Stands.Until(() => window.LoginView.IsVisible);
        Assert.False(File.Exists(game));
        Assert.True(File.Exists(marker));
        window.Close();
    }

    [Fact]
    public void LoginRejectionIsDecidedByCodeThenByMessage()
    {
        // The error code decides first: Banned is a rejection even with a neutral message, and
        // WrongPassword is not one whatever the message says.
        Assert.True(Invoke<bool>("IsLoginRejection", new LauncherAuthResult { ErrorCode = AuthErrorCodes.Banned, ErrorMessage = "x" }));
        Assert.False(Invoke<bool>("IsLoginRejection", new LauncherAuthResult { ErrorCode = AuthErrorCodes.WrongPassword, ErrorMessage = "účet zrušen" }));
        // With no code, the message text decides: the expired-token text and the account message
        // count, while another server message does not.
        Assert.True(Invoke<bool>("IsLoginRejection", new LauncherAuthResult { ErrorMessage = GameServerStore.TokenExpiredText }));
        Assert.True(Invoke<bool>("IsLoginRejection", new LauncherAuthResult { ErrorMessage = "Účet byl zrušen." }));
        Assert.False(Invoke<bool>("IsLoginRejection", new LauncherAuthResult { ErrorMessage = "Server je přetížený." }));
        Assert.True(Invoke<bool>("IsMaintenance", new LauncherAuthResult { ErrorMessage = GameServerStore.MaintenanceText }));
        // A maintenance code alone is enough, with no message.
        Assert.True(Invoke<bool>("IsMaintenance", new LauncherAuthResult { ErrorCode = "maintenance" }));
    }

    /// <summary>Calls one of the window's private static rules.</summary>
    internal static TResult Invoke<TResult>(string name, params object[] args) =>
        (TResult)typeof(MainWindow).GetMethods(BindingFlags.NonPublic | BindingFlags.Static)
            .Single(m => m.Name == name && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(a => a.GetType())))
            .Invoke(null, args)!;
}
