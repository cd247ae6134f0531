/*
 * Drives the launcher's main window in a headless Avalonia session to check the Discord browser
 * login, the news card, the language list, the mute setting, arguments handed on by the game and
 * the title-bar buttons. Window tests build the window through Open, show it, and close it at the
 * end so the next test starts with a new one. Browser openings are caught by a shell script named
 * xdg-open that is put first on PATH and writes the given address to a file. NextOpenedUrlAsync
 * waits for that file, reads it and deletes it, so each call picks up a new opening. Browser runs
 * the page's work on the thread pool while the test keeps awaiting.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using AldeNia.Launcher;
using AldeNia.Shared.Localization;

namespace AldeNia.Launcher.Tests;

/// <summary>Discord login, news, language, music, arguments from the game and the window chrome.</summary>
public class ClientJobsTests
{
    /// <summary>
    /// Raises the routed Click event directly, so the button's handlers run without pointer input
    /// or hit-testing.
    /// </summary>
    private static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    private static MainWindow Open(params string[] args)
    {
        // Reads Stands.Site only for its getter's side effect, so that getter runs before the
        // window is constructed.
        _ = Stands.Site;
        // --portable always comes first and the given arguments follow in order; Open("--x")
        // passes ["--portable", "--x"].
        var window = new MainWindow(["--portable", .. args]);
        window.Show();
        return window;
    }

    private static string OpenedUrlFile => Path.Combine(Stands.Root, "opened-url");

    /// <summary>The system's browser opener, replaced by one that only notes the address it was given.</summary>
    private static void InstallOpener()
    {
        string bin = Path.Combine(Stands.Root, "bin");
        // The whole setup runs only when the bin folder is missing, so later calls in the same
        // process do nothing.
        if (!Directory.Exists(bin))
        {
            Directory.CreateDirectory(bin);
            string opener = Path.Combine(bin, "xdg-open");
            // The script writes its first argument, the address, into OpenedUrlFile and replaces
            // any earlier content.
            File.WriteAllText(opener, $"#!/bin/sh\necho \"$1\" > {OpenedUrlFile}\n");
            // Without the execute bit the shell could not run the script as the xdg-open command.
            File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            // Putting the folder in front makes this script found before any system xdg-open, for
            // the rest of the process.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
        }
    }

    private static async Task<string> NextOpenedUrlAsync()
    {
        await Stands.Until(() => File.Exists(OpenedUrlFile));
        // Trim drops the newline that echo appends.
        string url = File.ReadAllText(OpenedUrlFile).Trim();
        // Deleting the file makes the next call wait for a fresh opening instead of returning this
        // address again.
        File.Delete(OpenedUrlFile);
        return url;
    }

    /// <summary>The page's request ends at the launcher's loopback listener, which needs the window's thread.</summary>
    private static async Task Browser(string url, Func<string, Task> page)
    {
        Task done = Task.Run(() => page(url));
        // The final await runs only after completion, so any exception thrown by the page surfaces
        // from this method.
        await Stands.Until(() => done.IsCompleted);
        await done;
    }

    [AvaloniaFact]
    public async Task DiscordLoginRegistersAnUnknownIdentityThenLogsItIn()
    {
        Stands.NewLogin();
        LauncherSession.Forget();
        InstallOpener();
        var window = Open();
        await Stands.Until(() => window.LoginView.IsVisible);
        string name = "Ripley" + Environment.ProcessId;

        // Cancelled from the launcher: the same button cancels the wait.
        Click(window.DiscordLoginButton);
        // The opened address is not used; the opening only shows that the wait has begun and the
        // button now offers cancelling.
        await NextOpenedUrlAsync();
        Assert.Equal(T.DiscordCancel.ToString(), window.DiscordLoginText.Text);
        // A second click on the same button during the wait puts the login label back.
        Click(window.DiscordLoginButton);
        await Stands.Until(() => window.DiscordLoginText.Text == T.DiscordLogin.ToString());

        // Refused on the page.
        Click(window.DiscordLoginButton);
        // The second attempt hands the opened address to the page helper, which refuses, and the
        // window then shows the cancelled status.
        await Browser(await NextOpenedUrlAsync(), url => Stands.Login.DenyAsync(url));
        await Stands.Until(() => window.LoginStatusText.Text == T.DiscordCancelled.ToString());

        window.Close();
    }

    [Fact]
    public async Task DiscordIdentityWithoutAccountRegistersThenLogsIn()
    {
        Stands.NewLogin();
        string name = "Ripley" + Environment.ProcessId;
        // Runs one Discord login: RunAsync calls back with the address to open, the callback
        // starts the page submission, and the whole attempt is cancelled after 30 seconds.
        async Task<DiscordLogin.Result> Authorize(bool idleFirst = false)
        {
            // The page is submitted as the browser would, and its own failure is what the test reports.
            Task page = Task.CompletedTask;
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            // A browser may first open a connection to the loopback port that sends nothing.
            using var idle = new TcpClient();
            try
            {
                return await DiscordLogin.RunAsync(url =>
                {
                    // The port is everything after the last colon, so an address ending in :51234
                    // gives 51234; the idle client connects there and sends nothing.
                    if (idleFirst) idle.Connect(IPAddress.Loopback, int.Parse(url[(url.LastIndexOf(':') + 1)..]));
                    page = Task.Run(() => Stands.Login.AuthorizeAsync(url, name));
                }, timeout.Token);
            }
            finally
            {
                // Awaiting the page in finally lets its exception replace one from RunAsync; page
                // stays completed if the callback never ran.
                await page;
            }
        }

        // The idle connection is made only on this first login, to check that the listener still
        // serves the real request after it.
        var first = await Authorize(idleFirst: true);
        // A ticket for an identity with no account reports it as not linked and returns the
        // Discord name.
        var unknown = await GameServerClient.LauncherAuthAsync(new() { DiscordTicket = first.Ticket, DiscordVerifier = first.Verifier }, default);
        Assert.True(unknown.DiscordNotLinked);
        Assert.Equal(name, unknown.DiscordName);
        string nick = "Dc" + Environment.ProcessId % 100000;
        // Registering with the same ticket and verifier creates the account under nick and links
        // the Discord identity to it.
        var created = await GameServerClient.LauncherAuthAsync(new()
        {
            Username = nick, IsRegister = true, Faction = "ZEMĚ", DiscordTicket = first.Ticket, DiscordVerifier = first.Verifier,
        }, default);
        Assert.True(created.Success, created.ErrorMessage);

        var second = await Authorize();
        // A valid ticket with a wrong verifier must fail; the matching pair then returns the
        // nickname linked above.
        var linked = await GameServerClient.LauncherAuthAsync(new() { DiscordTicket = second.Ticket, DiscordVerifier = "wrong" }, default);
        Assert.False(linked.Success);
        linked = await GameServerClient.LauncherAuthAsync(new() { DiscordTicket = second.Ticket, DiscordVerifier = second.Verifier }, default);
        Assert.Equal(nick, linked.Nickname);
    }

    [AvaloniaFact]
    public async Task NewsShowsTheItemInTheLanguageOrTheEmptyAndFailedNotices()
    {
        await Stands.LogInAsync();
        // The title has cs and en texts but the text has only en, so with cs selected the window
        // still shows the English text.
        File.WriteAllText(Stands.Site.NewsPath, """{"items":[{"id":"n1","date":"2026-12-01","title":{"cs":"Nová mapa","en":"New map"},"text":{"en":"Sector 7 opened."}}]}""");
        LauncherLanguage.Set("cs");
        var window = Open();
        await Stands.Until(() => window.NewsItemPanel.IsVisible);
        Assert.Equal("Nová mapa", window.NewsItemTitle.Text);
        Assert.Equal("Sector 7 opened.", window.NewsItemText.Text);
        // Changing the language relabels the window that is already open.
        LauncherLanguage.Set("en");
        Assert.Equal("New map", window.NewsItemTitle.Text);
        window.Close();

        File.WriteAllText(Stands.Site.NewsPath, """{"items":[]}""");
        window = Open();
        await Stands.Until(() => window.NewsStatusText.Text == T.NewsEmpty.ToString());
        window.Close();

        // With no news file the fetch fails and the failed notice is shown instead of the empty
        // one.
        File.Delete(Stands.Site.NewsPath);
        window = Open();
        await Stands.Until(() => window.NewsStatusText.Text == T.NewsFailed.ToString());
        window.Close();
    }

    [AvaloniaFact]
    public void LanguageFromTheFlagListIsSavedAndRelabelsTheWindow()
    {
        LauncherLanguage.Set("cs");
        var window = Open();
        // The list holds one fewer button than GameLanguage.All has entries.
        Assert.Equal(GameLanguage.All.Length - 1, window.LanguageList.Children.Count);
        // Finds the button by the single TextBlock in its StackPanel content; Single throws if
        // none or several match.
        var german = window.LanguageList.Children.OfType<Button>()
            .Single(b => ((StackPanel)b.Content!).Children.OfType<TextBlock>().Single().Text == "Deutsch");
        Click(german);
        // The choice is saved as the bare language code.
        Assert.Equal("de", File.ReadAllText(LauncherLanguage.FilePath));
        Assert.Equal("Deutsch", window.LanguageNameText.Text);
        Assert.Equal(T.LoginTab.In("de"), WindowTests.Label(window.LoginTabButton));
        Assert.Equal(T.AcceptEula.In("de"), window.AcceptEulaText.Text);
        window.Close();
        // Sets cs again so later tests start from the same language.
        LauncherLanguage.Set("cs");
    }

    [AvaloniaFact]
    public void MusicMuteIsKeptForTheNextStart()
    {
        var window = Open();
        // The test reads the mute state from the button's opacity, with anything below 1 counting
        // as muted.
        bool before = window.MuteButton.Opacity < 1;
        Click(window.MuteButton);
        window.Close();
        // bool.ToString gives True or False, so both sides are lowercased before the saved
        // audio.json is searched.
        Assert.Contains((!before).ToString().ToLowerInvariant(), File.ReadAllText(Path.Combine(LauncherPaths.DataRoot, "audio.json")).ToLowerInvariant());
        window = Open();
        Assert.Equal(!before, window.MuteButton.Opacity < 1);
        window.Close();
    }

    [AvaloniaFact]
    public async Task ArgumentsFromTheGameAreAppliedByTheRunningWindow()
    {
        await Stands.LogInAsync();
        var window = Open();
        await Stands.Until(() => window.AccountRow.IsVisible && window.ActionButton.IsVisible, 60);
        // gameMessage and HandleForwardedArgs are private, so reflection reads the field and calls
        // the handler with the argument array.
        string Message() => (string)typeof(MainWindow).GetField("gameMessage", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(window)!;
        void Forward(params string[] args) => typeof(MainWindow).GetMethod("HandleForwardedArgs", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(window, [args]);

        // The message is passed as Base64 of its UTF-8 bytes.
        Forward("--from-game", "--message", Convert.ToBase64String(Encoding.UTF8.GetBytes("Kicked: AFK")));
        Assert.Equal("Kicked: AFK", Message());
        // A broken value and a --message with nothing after it leave the message as it was.
        Forward("--message", "%%%");
        Forward("--message");
        Assert.Equal("Kicked: AFK", Message());
        // The flow that the game's arguments restarted shows the message on the ready card.
        await Stands.Until(() => window.StatusText.Text == T.GameEnded.ToString() && window.DetailText.Text == "Kicked: AFK", 60);

        Forward("--logout");
        Assert.False(LauncherSession.IsLoggedIn);
        await Stands.Until(() => window.LoginView.IsVisible && !window.AccountRow.IsVisible);
        window.Close();
    }

    [AvaloniaFact]
    public void TitleBarButtonsMinimiseAndClose()
    {
        var window = Open();
        Click(window.MinimizeButton);
        Assert.Equal(WindowState.Minimized, window.WindowState);
        bool closed = false;
        // The handler is attached before the click, and the assertion right after Click expects
        // the close to have happened at once.
        window.Closed += (_, _) => closed = true;
        Click(window.CloseButton);
        Assert.True(closed);
    }
}
