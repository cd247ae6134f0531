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
    private static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    private static string GameLog => Path.Combine(LauncherPaths.GameDir, "game-run.log");

    [AvaloniaFact]
    public async Task FirstDownloadInstallsTheGameAndPlayStartsItWithItsTicket()
    {
        string nick = await Stands.LogInAsync();
        new GameUpdater().DeleteInstalledGame();
        Stands.Site.BuildGame("2.0.0", "GameStub");
        var window = new MainWindow(["--portable"]);
        window.Show();
        await Stands.Until(() => window.ActionButton.IsVisible && WindowTests.Label(window.ActionButton) == T.Play.ToString(), 60);
        Assert.Equal("2.0.0", InstallState.Load().Version);
        Assert.True(File.Exists(Path.Combine(LauncherPaths.GameDir, "GameStub.dll")));
        Assert.Equal("AldeNia v2.0.0", window.GameVersionText.Text);

        File.Delete(GameLog);
        Click(window.ActionButton);
        await Stands.Until(() => File.Exists(GameLog), 30);
        await Stands.Until(() => WindowTests.Label(window.ActionButton) == T.Play.ToString(), 30);
        using var line = JsonDocument.Parse(File.ReadAllLines(GameLog)[0]);
        Assert.Equal(Stands.Game.Store.FindAccount(nick)!.LastLaunchTicket, line.RootElement.GetProperty("ticket").GetString());
        Assert.Equal(LauncherPaths.HeartbeatPath, line.RootElement.GetProperty("heartbeat").GetString());
        Assert.True(line.RootElement.GetProperty("heartbeat_exists").GetBoolean());
        window.Close();
    }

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
        string hash = site.BuildGame("1.2.0", "GameStub").Files.Single(f => f.Path == "data.txt").Hash;
        site.ClearRequests();
        site.CorruptNextBlob(hash);
        var next = await updater.FetchManifestAsync(default);
        Assert.True(updater.DiffersFromInstall(next));
        await updater.UpdateAsync(next, default);
        Assert.Equal("second, longer", File.ReadAllText(Path.Combine(LauncherPaths.GameDir, "data.txt")));
        Assert.False(File.Exists(Path.Combine(LauncherPaths.GameDir, "old.txt")));
        Assert.Equal(2, site.BlobRequests(hash).Count);
        Assert.Equal("1.2.0", InstallState.Load().Version);
    }

    [AvaloniaFact]
    public async Task ACutDownloadResumesWhereItStopped()
    {
        var site = Stands.Site;
        File.WriteAllBytes(Path.Combine(site.GameDir, "big.bin"), RandomNumberGenerator.GetBytes(200_000));
        var big = site.BuildGame("1.3.0", "GameStub").Files.Single(f => f.Path == "big.bin");
        site.ClearRequests();
        site.CutNextBlob(big.Hash, 50_000);
        var updater = new GameUpdater();
        await updater.UpdateAsync(await updater.FetchManifestAsync(default), default);
        Assert.Equal(big.Hash, Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(Path.Combine(LauncherPaths.GameDir, "big.bin")))));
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
            site.Required = null;
        }
    }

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
        Assert.False(await LauncherSelfUpdater.DownloadVerifiedAsync(manifest with { Sha256 = new string('0', 64) }, target + "2", _ => { }, default));
        Assert.False(File.Exists(target + "2"));

        // The same version is no update, unless any version is asked for (as the installer does).
        site.PublishLauncher(file, "1.0.0", LauncherPaths.LauncherChannel);
        Assert.Null(await LauncherSelfUpdater.CheckAsync(default));
        Assert.NotNull(await LauncherSelfUpdater.CheckAsync(default, anyVersion: true));

        // A manifest signed with another key is refused.
        using var other = ECDsa.Create(ECCurve.NamedCurves.nistP256);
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

    [Fact]
    public void GameFolderRulesAndTermsAcceptance()
    {
        Assert.Equal(T.EnterFullPath.ToString(), Installer.ValidateGameDir("relative/games"));
        string blocker = Path.Combine(Stands.Root, "a-file");
        File.WriteAllText(blocker, "");
        Assert.Equal(T.FolderNotWritable.ToString(), Installer.ValidateGameDir(Path.Combine(blocker, "games")));
        Assert.Null(Installer.ValidateGameDir(Path.Combine(Stands.Root, "games")));
        Assert.Equal(Path.Combine("/srv", "AldeNia"), Installer.GameDirFor("/srv/"));
        Assert.Equal("/srv/aldenia", Installer.GameDirFor("/srv/aldenia/"));
        Assert.Equal(LauncherPaths.DefaultGameDir, Installer.GameDirFor(LauncherPaths.DefaultGameDir));

        Installer.RecordTermsAccepted();
        Assert.Equal(Installer.TermsVersion, Installer.AcceptedTermsVersion());
        Assert.Equal(Installer.TermsVersion, AldeNia.Shared.Legal.LegalTexts.Version);
    }

    [Fact]
    public async Task HeartbeatIsWrittenWhileTheLauncherDataFolderExists()
    {
        Directory.CreateDirectory(LauncherPaths.LauncherDataDir);
        LauncherHeartbeat.Start();
        await Task.Delay(2500);
        string[] beat = File.ReadAllText(LauncherPaths.HeartbeatPath).Split(':');
        Assert.Equal(Environment.ProcessId.ToString(), beat[0]);
        Assert.True(long.Parse(beat[1]) >= 1);
    }
}
