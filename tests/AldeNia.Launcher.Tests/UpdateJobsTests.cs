using System.Security.Cryptography;
using System.Text.Json;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using AldeNia.Launcher;

namespace AldeNia.Launcher.Tests;

/// <summary>The jobs that run against the update-site stand-in: install, update, play, self-update, uninstall.</summary>
public class UpdateJobsTests
{
    /// <summary>
    /// Raising the Click routed event runs the button's handlers as a press would, with no pointer
    /// input on the headless platform; several tests assert right after it, so the handler's effect
    /// is expected before it returns.
    /// </summary>
    private static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    private static string GameLog => Path.Combine(LauncherPaths.GameDir, "game-run.log");

    [AvaloniaFact]
    public async Task FirstDownloadInstallsTheGameAndPlayStartsItWithItsTicket()
    {
        // Logging in first gives Play a remembered session to fetch a launch ticket with.
        string nick = await Stands.LogInAsync();
        // With no installed game, the window has to download the whole 2.0.0 build before it can
        // offer Play.
        new GameUpdater().DeleteInstalledGame();
        Stands.Site.BuildGame("2.0.0", "GameStub");
        var window = new MainWindow(["--portable"]);
        window.Show();
        // The 60-second limit covers the full download; labels are read through WindowTests.Label
        // because button text sits inside a Viewbox.
        await Stands.Until(() => window.ActionButton.IsVisible && WindowTests.Label(window.ActionButton) == T.Play.ToString(), 60);
        Assert.Equal("2.0.0", InstallState.Load().Version);
        Assert.True(File.Exists(Path.Combine(LauncherPaths.GameDir, "GameStub.dll")));
        Assert.Equal("AldeNia v2.0.0", window.GameVersionText.Text);

        // Deleting the log makes line [0] read below belong to this launch.
        File.Delete(GameLog);
        LauncherLanguage.Set("cs");
        // The game switches the language in its own settings; the launcher reads it back when it ends.
        Environment.SetEnvironmentVariable("ALDENIA_GAME_SET_LANGUAGE", "de");
        // The finally block clears the variable so later launches of the stub do not switch the
        // language again.
        try
        {
            Click(window.ActionButton);
            // Seeing GameRunning and then Play again proves the launch happened and ended; the
            // stub stops on its own because Stands sets ALDENIA_GAME_SECONDS to 1.
            await Stands.Until(() => WindowTests.Label(window.ActionButton) == T.GameRunning.ToString(), 30);
            await Stands.Until(() => WindowTests.Label(window.ActionButton) == T.Play.ToString(), 30);
        }
        finally
        {
            Environment.SetEnvironmentVariable("ALDENIA_GAME_SET_LANGUAGE", null);
        }
        // The game chose "de" and the launcher adopted it on exit, relabelling the button in
        // German.
        Assert.Equal("de", LauncherLanguage.Current);
        Assert.Equal(T.Play.In("de"), WindowTests.Label(window.ActionButton));
        // The language is static, so it is set back to Czech for the tests that follow.
        LauncherLanguage.Set("cs");
        using var line = JsonDocument.Parse(File.ReadAllLines(GameLog)[0]);
        // The ticket handed to the game must be the one the game server stored as this account's
        // last launch ticket.
        Assert.Equal(Stands.Game.Store.FindAccount(nick)!.LastLaunchTicket, line.RootElement.GetProperty("ticket").GetString());
        Assert.Equal(LauncherPaths.HeartbeatPath, line.RootElement.GetProperty("heartbeat").GetString());
        // heartbeat_exists is true when the heartbeat file was present at the moment the game
        // started, so the launcher must have written it before launching.
        Assert.True(line.RootElement.GetProperty("heartbeat_exists").GetBoolean());
        window.Close();
    }

    /// <summary>
    /// A first update installs data.txt and old.txt at 1.1.0. The second publishes a changed
    /// data.txt without old.txt, and its first blob download is corrupted.
    /// </summary>
    [AvaloniaFact]
    public async Task UpdateReplacesChangedFilesRemovesOldOnesAndFetchesABadBlobAgain()
    {
        var site = Stands.Site;
        File.WriteAllText(Path.Combine(site.GameDir, "data.txt"), "first");
        File.WriteAllText(Path.Combine(site.GameDir, "old.txt"), "to be removed");
        var updater = new GameUpdater();
        site.BuildGame("1.1.0", "GameStub");
        await updater.UpdateAsync(await updater.FetchManifestAsync(default), default);
        Assert.Equal("first", File.ReadAllText(Path.Combine(LauncherPaths.GameDir, "data.txt")));

        File.WriteAllText(Path.Combine(site.GameDir, "data.txt"), "second, longer");
        File.Delete(Path.Combine(site.GameDir, "old.txt"));
        // The manifest entry's hash is the key that CorruptNextBlob and BlobRequests both use for
        // data.txt.
        string hash = site.BuildGame("1.2.0", "GameStub").Files.Single(f => f.Path == "data.txt").Hash;
        // Clearing the request log makes the count below cover only the 1.2.0 update.
        site.ClearRequests();
        site.CorruptNextBlob(hash);
        var next = await updater.FetchManifestAsync(default);
        Assert.True(updater.DiffersFromInstall(next));
        await updater.UpdateAsync(next, default);
        Assert.Equal("second, longer", File.ReadAllText(Path.Combine(LauncherPaths.GameDir, "data.txt")));
        Assert.False(File.Exists(Path.Combine(LauncherPaths.GameDir, "old.txt")));
        // Two requests: the corrupted one, then the refetch after the hash check failed.
        Assert.Equal(2, site.BlobRequests(hash).Count);
        Assert.Equal("1.2.0", InstallState.Load().Version);
    }

    /// <summary>
    /// copy1.txt and copy2.txt share content and therefore a hash, so one blob request must fill
    /// both paths.
    /// </summary>
    [Fact]
    public async Task IdenticalFilesDownloadOnce()
    {
        var site = Stands.Site;
        File.WriteAllText(Path.Combine(site.GameDir, "copy1.txt"), "same bytes");
        File.WriteAllText(Path.Combine(site.GameDir, "copy2.txt"), "same bytes");
        string hash = site.BuildGame("1.6.0", "GameStub").Files.First(f => f.Path == "copy1.txt").Hash;
        site.ClearRequests();
        var updater = new GameUpdater();
        await updater.UpdateAsync(await updater.FetchManifestAsync(default), default);
        Assert.Single(site.BlobRequests(hash));
        Assert.Equal("same bytes", File.ReadAllText(Path.Combine(LauncherPaths.GameDir, "copy2.txt")));
        // The files leave the site folder so later builds do not carry them.
        File.Delete(Path.Combine(site.GameDir, "copy1.txt"));
        File.Delete(Path.Combine(site.GameDir, "copy2.txt"));
    }

    [AvaloniaFact]
    public async Task ACutDownloadResumesWhereItStopped()
    {
        var site = Stands.Site;
        // 200,000 random bytes are large enough for a cut after 50,000 to leave a partial file to
        // resume from.
        File.WriteAllBytes(Path.Combine(site.GameDir, "big.bin"), RandomNumberGenerator.GetBytes(200_000));
        var big = site.BuildGame("1.3.0", "GameStub").Files.Single(f => f.Path == "big.bin");
        site.ClearRequests();
        site.CutNextBlob(big.Hash, 50_000);
        var updater = new GameUpdater();
        await updater.UpdateAsync(await updater.FetchManifestAsync(default), default);
        Assert.Equal(big.Hash, Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(Path.Combine(LauncherPaths.GameDir, "big.bin")))));
        // After the cut, the updater asks with the HTTP Range header "bytes=50000-" for the rest
        // instead of starting over; the check above shows the joined file still hashes to the
        // manifest value.
        Assert.Contains(site.BlobRequests(big.Hash), r => r.Range == "bytes=50000-");
        File.Delete(Path.Combine(site.GameDir, "big.bin"));
    }

    [AvaloniaFact]
    public async Task AnInstalledBuildStillPlaysWhileTheSiteIsDown()
    {
        await Stands.LogInAsync();
        var site = Stands.Site;
        site.BuildGame("1.4.0", "GameStub");
        var updater = new GameUpdater();
        await updater.UpdateAsync(await updater.FetchManifestAsync(default), default);
        // With the site stopped, the window's manifest fetch fails, but the 1.4.0 install from
        // above must still offer Play.
        site.Stop();
        try
        {
            var window = new MainWindow(["--portable"]);
            window.Show();
            await Stands.Until(() => window.StatusText.Text == T.UpdateServerDown.ToString() && window.ActionButton.IsVisible, 60);
            Assert.Equal(T.Play.ToString(), WindowTests.Label(window.ActionButton));
            window.Close();
        }
        finally
        {
            // Off the window's thread, like the first start.
            Task.Run(site.Start).Wait();
        }
    }

    [AvaloniaFact]
    public async Task ABuildOlderThanTheRequiredVersionIsNotInstalled()
    {
        await Stands.LogInAsync();
        var site = Stands.Site;
        // The comparison must be numeric per component: as text "1.10.0" sorts before "1.5.0", but
        // 10 > 5 makes the build too old to install.
        site.BuildGame("1.5.0", "GameStub", required: "1.10.0");
        try
        {
            var window = new MainWindow(["--portable"]);
            window.Show();
            await Stands.Until(() => window.StatusText.Text == T.NewVersionPreparing.ToString(), 60);
            Assert.Equal(T.VersionSoon.Format("1.10.0"), window.DetailText.Text);
            Assert.Equal(T.Retry.ToString(), WindowTests.Label(window.ActionButton));
            window.Close();
        }
        finally
        {
            // Clearing Required keeps later builds from being held back by it.
            site.Required = null;
        }
    }

    [Fact]
    public async Task AnUpdateWaitsForTheRunningGameToClose()
    {
        var site = Stands.Site;
        site.BuildGame("3.0.0", "GameStub");
        var updater = new GameUpdater();
        await updater.UpdateAsync(await updater.FetchManifestAsync(default), default);
        // "stay" keeps the stub running until it is killed, standing in for a game the player left
        // open.
        var start = new System.Diagnostics.ProcessStartInfo(Path.Combine(LauncherPaths.GameDir, "GameStub")) { Environment = { ["ALDENIA_GAME_SECONDS"] = "stay" } };
        using var game = System.Diagnostics.Process.Start(start)!;
        await Task.Delay(1000);
        Assert.True(updater.IsInstalledGameRunning);

        File.WriteAllText(Path.Combine(site.GameDir, "data.txt"), "while playing");
        site.BuildGame("3.1.0", "GameStub");
        bool held = false;
        // The |= keeps any report of a running game even if a later event reports false.
        updater.GameRunningChanged += running => held |= running;
        Task update = updater.UpdateAsync(await updater.FetchManifestAsync(default), default);
        // After three seconds the update must be held, not finished, while the game runs.
        await Task.Delay(3000);
        Assert.True(held);
        Assert.False(update.IsCompleted);
        game.Kill();
        // Killing the game should let the held update finish; the 20-second limit turns a hang
        // into a failure.
        await update.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.Equal("while playing", File.ReadAllText(Path.Combine(LauncherPaths.GameDir, "data.txt")));
    }

    [AvaloniaFact]
    public async Task SetupInstallsTheLauncherIntoTheUserFolderAndHandsOver()
    {
        var site = Stands.Site;
        string build = Path.Combine(Stands.Root, "launcher-build");
        // A tiny shell script stands as the launcher build, so the copied file can be compared
        // byte for byte.
        File.WriteAllText(build, "#!/bin/sh\nexit 0\n");
        site.PublishLauncher(build, "9.0.0", LauncherPaths.LauncherChannel);
        string previous = LauncherPaths.GameDir;
        // With no arguments the window opens in setup mode, as in WindowTests.
        var window = new MainWindow([]);
        window.Show();
        window.AcceptEulaCheck.IsChecked = true;
        window.AcceptPrivacyCheck.IsChecked = true;
        window.GameDirBox.Text = "games";
        Click(window.InstallButton);
        // A relative folder is rejected at once with EnterFullPath, before anything is installed.
        Assert.Equal(T.EnterFullPath.ToString(), window.SetupStatusText.Text);

        // The path already ends in AldeNia, so GameDirFor keeps it unchanged and GameDir must
        // equal it exactly, like "/srv/aldenia/" in the folder-rules test.
        string chosen = Path.Combine(Stands.Root, "Games", "AldeNia");
        window.GameDirBox.Text = chosen;
        bool closed = false;
        window.Closed += (_, _) => closed = true;
        Click(window.InstallButton);
        // Install ends with the window closing, which is how this test sees that the new launcher
        // took over.
        await Stands.Until(() => closed, 30);
        try
        {
            Assert.Equal(File.ReadAllText(build), File.ReadAllText(Installer.InstalledExe));
            Assert.True(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "applications", "aldenia.desktop")));
            Assert.Equal(chosen, LauncherPaths.GameDir);
            Assert.True(Installer.HasAcceptedCurrentTerms());
        }
        finally
        {
            LauncherPaths.GameDir = previous;
            // Republishing 1.0.0 sets the launcher site back to the version the self-update test
            // treats as no update.
            site.PublishLauncher(build, "1.0.0", LauncherPaths.LauncherChannel);
        }
    }

    [AvaloniaFact]
    public void ChangedTermsAreConfirmedWithContinueBeforeTheNormalStart()
    {
        _ = Stands.Site;
        // An old recorded terms version makes the start ask for acceptance again without the
        // folder choice.
        File.WriteAllText(Path.Combine(LauncherPaths.DataRoot, "terms_accepted.json"), """{"version":"2020-01-01.1"}""");
        var window = new MainWindow(["--portable"]);
        window.Show();
        Assert.True(window.SetupPanel.IsVisible);
        Assert.False(window.GameDirRow.IsVisible);
        Assert.Equal(T.Continue.ToString(), WindowTests.Label(window.InstallButton));
        Assert.StartsWith(T.TermsChanged.ToString(), window.SetupStatusText.Text);
        window.AcceptEulaCheck.IsChecked = true;
        window.AcceptPrivacyCheck.IsChecked = true;
        // Accepting and pressing Continue records the terms and switches to the main panel within
        // the click handler.
        Click(window.InstallButton);
        Assert.True(Installer.HasAcceptedCurrentTerms());
        Assert.True(window.MainPanel.IsVisible && !window.SetupPanel.IsVisible);
        window.Close();
    }

    [AvaloniaFact]
    public async Task UninstallIsRefusedWhileTheGameRunsThenRemovesGameAndLauncher()
    {
        await Stands.LogInAsync();
        var site = Stands.Site;
        site.BuildGame("4.0.0", "GameStub");
        var updater = new GameUpdater();
        await updater.UpdateAsync(await updater.FetchManifestAsync(default), default);
        var window = new MainWindow(["--uninstall"]);
        window.Show();
        Assert.Equal(T.UninstallQuestion.ToString(), window.StatusText.Text);

        // "stay" keeps the stub alive so the first uninstall attempt finds the game running.
        var start = new System.Diagnostics.ProcessStartInfo(Path.Combine(LauncherPaths.GameDir, "GameStub")) { Environment = { ["ALDENIA_GAME_SECONDS"] = "stay" } };
        using (var game = System.Diagnostics.Process.Start(start)!)
        {
            await Task.Delay(1000);
            Click(window.ActionButton);
            Assert.Equal(T.CloseGameFirst.ToString(), window.DetailText.Text);
            game.Kill();
            // WaitForExit makes sure the process is gone before the second click checks for a
            // running game.
            game.WaitForExit();
        }
        // The folder is captured before uninstall so its removal can be checked afterwards.
        string gameDir = LauncherPaths.GameDir;
        Click(window.ActionButton);
        Assert.Equal(T.Uninstalled.ToString(), window.StatusText.Text);
        Assert.False(Directory.Exists(gameDir));
        Assert.False(Directory.Exists(LauncherPaths.DataRoot));
        window.Close();
        // The rest of the run goes on as after a new setup.
        Installer.RecordTermsAccepted();
    }

    /// <summary>
    /// Only a newer launcher counts as an update. Its download must match the manifest's SHA-256,
    /// and the manifest itself must carry the site key's signature.
    /// </summary>
    [Fact]
    public async Task SelfUpdateTakesOnlyANewerSignedLauncherAndVerifiesTheFile()
    {
        var site = Stands.Site;
        string file = Path.Combine(Stands.Root, "launcher-build");
        File.WriteAllText(file, "#!/bin/sh\nexit 0\n");
        site.PublishLauncher(file, "9.0.0", LauncherPaths.LauncherChannel);
        var manifest = await LauncherSelfUpdater.CheckAsync(default);
        Assert.Equal("9.0.0", manifest!.Version);
        string target = Path.Combine(Stands.Root, "launcher-download");
        Assert.True(await LauncherSelfUpdater.DownloadVerifiedAsync(manifest, target, _ => { }, default));
        // A hash that does not match the file must yield false and leave no file at the target.
        Assert.False(await LauncherSelfUpdater.DownloadVerifiedAsync(manifest with { Sha256 = new string('0', 64) }, target + "2", _ => { }, default));
        Assert.False(File.Exists(target + "2"));

        // The same version is no update, unless any version is asked for (as the installer does).
        site.PublishLauncher(file, "1.0.0", LauncherPaths.LauncherChannel);
        Assert.Null(await LauncherSelfUpdater.CheckAsync(default));
        Assert.NotNull(await LauncherSelfUpdater.CheckAsync(default, anyVersion: true));

        // A manifest signed with another key is refused.
        using var other = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        // A fresh P-256 key is exported as base64 SubjectPublicKeyInfo, so the site's signatures
        // no longer verify and the manifest fetch throws InvalidDataException.
        Environment.SetEnvironmentVariable("ALDENIA_UPDATE_KEY", Convert.ToBase64String(other.ExportSubjectPublicKeyInfo()));
        try
        {
            await Assert.ThrowsAsync<InvalidDataException>(() => new GameUpdater().FetchManifestAsync(default));
        }
        finally
        {
            Environment.SetEnvironmentVariable("ALDENIA_UPDATE_KEY", site.PublicKey);
        }
    }

    /// <summary>
    /// ValidateGameDir returns null for a usable folder, or else the message to show.
    /// </summary>
    [Fact]
    public void GameFolderRulesAndTermsAcceptance()
    {
        Assert.Equal(T.EnterFullPath.ToString(), Installer.ValidateGameDir("relative/games"));
        string blocker = Path.Combine(Stands.Root, "a-file");
        File.WriteAllText(blocker, "");
        // The folder would lie under a plain file, so it cannot be created and counts as not
        // writable.
        Assert.Equal(T.FolderNotWritable.ToString(), Installer.ValidateGameDir(Path.Combine(blocker, "games")));
        Assert.Null(Installer.ValidateGameDir(Path.Combine(Stands.Root, "games")));
        // GameDirFor appends AldeNia to a parent folder, as "/srv/" becomes "/srv/AldeNia". A path
        // already ending in that name is kept without its trailing slash, whatever its case.
        Assert.Equal(Path.Combine("/srv", "AldeNia"), Installer.GameDirFor("/srv/"));
        Assert.Equal("/srv/aldenia", Installer.GameDirFor("/srv/aldenia/"));
        Assert.Equal(LauncherPaths.DefaultGameDir, Installer.GameDirFor(LauncherPaths.DefaultGameDir));

        Installer.RecordTermsAccepted();
        Assert.Equal(Installer.TermsVersion, Installer.AcceptedTermsVersion());
        // The launcher's terms version must match the shared legal texts, so an acceptance stays
        // valid only for the current text.
        Assert.Equal(Installer.TermsVersion, AldeNia.Shared.Legal.LegalTexts.Version);
    }

    [Fact]
    public async Task HeartbeatIsWrittenWhileTheLauncherDataFolderExists()
    {
        Directory.CreateDirectory(LauncherPaths.LauncherDataDir);
        LauncherHeartbeat.Start();
        // The file is rewritten every 2 s; a read in the middle of a write finds it empty.
        string text = "";
        // Up to 50 reads 100 ms apart give the first write about five seconds to land; a read
        // racing a write may throw, which is ignored.
        for (int i = 0; i < 50 && !text.Contains(':'); i++)
        {
            await Task.Delay(100);
            try { text = File.ReadAllText(LauncherPaths.HeartbeatPath); } catch (IOException) { }
        }
        string[] beat = text.Split(':');
        // The file holds "pid:number", and its process id must be this test process, which runs
        // the heartbeat.
        Assert.Equal(Environment.ProcessId.ToString(), beat[0]);
        Assert.True(long.Parse(beat[1]) >= 1);
    }
}
