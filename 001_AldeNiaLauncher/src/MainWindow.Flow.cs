using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using AldeNia.Shared.Protocol;

namespace AldeNia.Launcher;

public partial class MainWindow
{
    /// <summary>
    /// The whole start: launcher update, login, game manifest and required version, game update,
    /// then ready to play. Every caller sets a fresh cts first; a cancelled run ends quietly.
    /// </summary>
    private async void RunAsync()
    {
        CancellationToken ct = cts.Token;
        try
        {
            LauncherSelfUpdater.CleanupPreviousUpdate();
            SetButton(ButtonAction.None);
            ShowStatusView();
            if (!newsRequested)
            {
                newsRequested = true;
                _ = LoadNewsAsync();
            }

            SetStatus(T.CheckingLauncher.ToString(), string.Empty, true);
            LauncherManifest? newLauncher = await LauncherSelfUpdater.CheckAsync(ct);
            if (newLauncher != null)
            {
                SetStatus(T.UpdatingLauncher.ToString(), T.NewLauncherVersion.Format(newLauncher.Version), false);
                // On success the new copy is already running and this one exits inside ApplyAsync;
                // a failed swap carries on with the current launcher.
                await LauncherSelfUpdater.ApplyAsync(newLauncher, p => Dispatcher.UIThread.Post(() => SetFill(p)), ct);
            }

            SetStatus(T.Connecting.ToString(), string.Empty, true);
            await EnsureLoggedInAsync(ct);

            SetStatus(T.CheckingGameVersion.ToString(), string.Empty, true);
            Manifest latest;
            try
            {
                latest = await updater.FetchManifestAsync(ct);
            }
            catch (Exception) when (!ct.IsCancellationRequested)
            {
                // Offline start: a build on disk stays playable while the update site is down.
                if (updater.HasPlayableInstall)
                {
                    Ready(T.UpdateServerDown.ToString(), T.PlayInstalled.ToString());
                    return;
                }
                SetStatus(T.UpdateServerDown.ToString(), T.CheckInternetLine.ToString(), false);
                SetButton(ButtonAction.Retry);
                return;
            }

            // The server already requires a newer build than the site offers: it is still being
            // published.
            string? required = await updater.FetchRequiredVersionAsync(ct);
            if (required != null && VersionGate.IsOutdated(latest.Version, required))
            {
                SetStatus(T.NewVersionPreparing.ToString(), T.VersionSoon.Format(required), false);
                SetButton(ButtonAction.Retry);
                return;
            }

            RefreshGameVersionText(latest.Version);
            try
            {
                await updater.UpdateAsync(latest, ct);
            }
            catch (Exception ex) when (!ct.IsCancellationRequested)
            {
                SetStatus(T.UpdateFailed.ToString(), Shorten(ex.Message), false);
                SetButton(ButtonAction.Retry);
                return;
            }
            RefreshGameVersionText(null);

            // A game found running when the launcher started is watched until it closes. A start
            // from the game itself does not count, since that game is on its way out.
            gameRunningAtStart ??= !startedByGame && updater.IsInstalledGameRunning;
            if (gameRunningAtStart == true)
            {
                gameRunningAtStart = false;
                SetButton(ButtonAction.Running);
                RefreshReadyCard();
                while (updater.IsInstalledGameRunning)
                    await Task.Delay(TimeSpan.FromSeconds(2), ct);
            }

            readyDetail = pendingDetail ?? readyDetail;
            pendingDetail = null;
            Ready(null, null);
            if (autoPlayAfterUpdate)
            {
                autoPlayAfterUpdate = false;
                await LaunchGameAsync();
            }
        }
        catch (Exception) when (ct.IsCancellationRequested)
        {
            // Whatever a cancelled step throws, the run that replaced this one owns the window.
        }
        catch (GameServerClient.UnreachableException)
        {
            // The probe restarts the flow by itself once the server answers again.
            retryWhenServerOnline = true;
            SetStatus(T.CannotConnect.ToString(), T.GameServerDown.ToString(), false);
            SetButton(ButtonAction.Retry);
        }
        catch (LoginUnavailableException ex)
        {
            SetStatus(T.LoginFailedNow.ToString(), DisplayServerMessage(ex.Message), false);
            SetButton(ButtonAction.Retry);
        }
        catch (Exception ex)
        {
            SetStatus(T.CannotLaunch.ToString(), Shorten(ex.Message), false);
            SetButton(ButtonAction.Retry);
        }
    }

    /// <summary>PLAY with an optional line above it, kept while this ready card stands.</summary>
    private void Ready(string? status, string? detail)
    {
        SetFill(1);
        SetButton(ButtonAction.Play);
        readySince = DateTime.UtcNow;
        readyLine = status == null ? null : (status, detail ?? string.Empty);
        RefreshReadyCard();
    }

    private void SetButton(ButtonAction a)
    {
        action = a;
        ActionButton.Classes.Set("maintenance", false);
        ActionButton.Classes.Set("unavailable", false);
        ActionButton.IsVisible = a != ButtonAction.None;
        // Running and Elsewhere only say why PLAY is not there.
        ActionButton.IsEnabled = a is ButtonAction.Play or ButtonAction.Retry or ButtonAction.Uninstall;
        if (a != ButtonAction.Play)
            readySince = null;
        RefreshActionButtonText();
    }

    private void SetStatus(string status, string detail, bool indeterminate)
    {
        this.indeterminate = indeterminate;
        readySince = null;
        ProgressGroup.IsVisible = true;
        ProgressTrack.IsVisible = true;
        StatusText.Text = status;
        DetailText.Text = detail;
    }

    private void SetFill(double fraction)
    {
        indeterminate = false;
        Canvas.SetLeft(ProgressFill, 0);
        ProgressFill.Width = ProgressWidth * Math.Clamp(fraction, 0, 1);
    }

    /// <summary>Progress of the running update, the live counters and the music, 20 times a second.</summary>
    private void Tick()
    {
        AnimateLiveStats();
        music.Ducked = action == ButtonAction.Running;

        // Until a download runs, its speed is measured from now and from nothing.
        if (updater.Phase != UpdatePhase.Downloading)
        {
            speed = 0;
            lastBytes = 0;
            lastSample = DateTime.UtcNow;
        }
        if (action == ButtonAction.None && updater.Phase is UpdatePhase.Verifying or UpdatePhase.Downloading or UpdatePhase.Installing)
            ShowUpdateProgress();

        if (indeterminate)
        {
            // A segment sweeps across the track, about one pass a second.
            double span = ProgressWidth + IndeterminateSegment;
            double x = DateTime.UtcNow.TimeOfDay.TotalSeconds * 400 % span - IndeterminateSegment;
            ProgressFill.Width = IndeterminateSegment;
            Canvas.SetLeft(ProgressFill, x);
        }
    }

    private void ShowUpdateProgress()
    {
        ProgressGroup.IsVisible = true;
        ProgressTrack.IsVisible = true;
        switch (updater.Phase)
        {
            case UpdatePhase.Verifying:
                StatusText.Text = T.VerifyingFiles.ToString();
                DetailText.Text = T.FilesCount.Format(updater.VerifiedFiles, updater.TotalVerifyFiles);
                SetFill(updater.TotalVerifyFiles > 0 ? (double)updater.VerifiedFiles / updater.TotalVerifyFiles : 0);
                break;
            case UpdatePhase.Downloading when GameUpdater.WaitingForLockedFile:
                StatusText.Text = T.WaitingAntivirus.ToString();
                DetailText.Text = T.AntivirusInfo.ToString();
                indeterminate = true;
                break;
            case UpdatePhase.Downloading when GameUpdater.Unpacking && updater.DownloadedBytes >= updater.TotalDownloadBytes:
                StatusText.Text = T.Unpacking.ToString();
                DetailText.Text = T.UnpackingInfo.ToString();
                indeterminate = true;
                break;
            case UpdatePhase.Downloading:
                long done = updater.DownloadedBytes, total = updater.TotalDownloadBytes;
                DateTime now = DateTime.UtcNow;
                double seconds = (now - lastSample).TotalSeconds;
                if (seconds >= 1)
                {
                    // Smoothed, so one slow second does not make the remaining time jump.
                    double sample = Math.Max(0, done - lastBytes) / seconds;
                    speed = speed <= 0 ? sample : speed * 0.7 + sample * 0.3;
                    lastBytes = done;
                    lastSample = now;
                }
                StatusText.Text = (updater.HasPlayableInstall ? T.DownloadingUpdate : T.DownloadingGame).ToString();
                string detail = $"{done / 1048576.0:0.0} / {total / 1048576.0:0.0} MB  ·  {speed / 1048576.0:0.0} MB/s";
                if (speed > 0)
                    detail += T.Remaining.Format(TimeSpan.FromSeconds(Math.Ceiling((total - done) / speed)).ToString(@"m\:ss"));
                DetailText.Text = detail;
                SetFill(total > 0 ? (double)done / total : 0);
                break;
            case UpdatePhase.Installing when gameRunning:
                StatusText.Text = T.CloseGamePlease.ToString();
                DetailText.Text = T.UpdateAfterClose.ToString();
                indeterminate = true;
                break;
            default:
                StatusText.Text = T.Installing.ToString();
                DetailText.Text = string.Empty;
                indeterminate = true;
                break;
        }
    }

    /// <summary>Shows RUNNING until the game exits, then either PLAY again or the update held back
    /// while it ran.</summary>
    private async void WatchGameAsync(Process game)
    {
        int watch = ++gameWatch;
        SetButton(ButtonAction.Running);
        RefreshReadyCard();
        try
        {
            await game.WaitForExitAsync();
        }
        catch (Exception)
        {
        }
        finally
        {
            game.Dispose();
        }
        // A newer flow (e.g. PLAY pressed again from the game) has taken over meanwhile.
        if (watch != gameWatch)
            return;
        // The game may have switched the language in its own settings.
        ReloadLanguageAfterGame();
        readyDetail = null;
        // A ban shown while the game ran stays until a probe lifts it, which restarts the flow.
        if (showingBan)
        {
            updateAfterGame = false;
            return;
        }
        if (updateAfterGame)
        {
            updateAfterGame = false;
            cts = new CancellationTokenSource();
            RunAsync();
            return;
        }
        Ready(null, null);
    }

    private static string Shorten(string message)
    {
        string line = message.Split('\n')[0].Trim();
        return line.Length <= 160 ? line : line[..159] + "…";
    }

    private static void OpenUrl(string url)
    {
        try
        {
            ProcessStartInfo info = OperatingSystem.IsWindows()
                ? new ProcessStartInfo(url) { UseShellExecute = true }
                : new ProcessStartInfo(OperatingSystem.IsMacOS() ? "open" : "xdg-open") { UseShellExecute = false, ArgumentList = { url } };
            Process.Start(info)?.Dispose();
        }
        catch (Exception)
        {
            // No browser to open: the player can still use the launcher.
        }
    }

    private static void OpenDiscordUrl(string url) => OpenUrl(url);

    private async void OnActionClicked(object? sender, RoutedEventArgs e)
    {
        switch (action)
        {
            case ButtonAction.Play:
                await LaunchGameAsync();
                break;
            case ButtonAction.Retry:
                cts.Cancel();
                cts = new CancellationTokenSource();
                RunAsync();
                break;
            case ButtonAction.Uninstall:
                UninstallNow();
                break;
        }
    }

    private async void OnInstallClicked(object? sender, RoutedEventArgs e)
    {
        if (!setupInstallMode)
        {
            // Only the new terms were confirmed; the normal start follows.
            Installer.RecordTermsAccepted();
            SetupPanel.IsVisible = false;
            MainPanel.IsVisible = true;
            HeroImage.IsVisible = true;
            GameVersionText.IsVisible = true;
            RunAsync();
            return;
        }
        string dir = (GameDirBox.Text ?? string.Empty).Trim();
        if (Installer.ValidateGameDir(dir) is { } error)
        {
            SetupStatusText.Text = error;
            return;
        }
        LauncherPaths.GameDir = dir;
        Installer.RecordTermsAccepted();
        InstallButton.IsEnabled = false;
        SetupStatusText.Text = T.DownloadingLauncher.ToString();
        try
        {
            await Installer.InstallAsync(DesktopShortcutCheck.IsChecked == true,
                p => Dispatcher.UIThread.Post(() => SetupStatusText.Text = T.DownloadingLauncher + $" {p:P0}"), cts.Token);
            await Installer.ReportInstallAsync();
            // The installed copy waits for this one to exit before it takes over.
            Close();
        }
        catch (Exception ex)
        {
            SetupStatusText.Text = T.InstallFailed + ex.Message;
            RefreshInstallButton();
        }
    }

    private void OnRegisterConfirmClicked(object? sender, RoutedEventArgs e) => SubmitRegistration();

    /// <summary>Installed version, and the one being downloaded while an update runs.</summary>
    private void RefreshGameVersionText(string? remoteVersion)
    {
        string? installed = updater.HasPlayableInstall ? updater.Local.Version : null;
        string text = installed != null ? "AldeNia v" + installed : string.Empty;
        if (remoteVersion != null && remoteVersion != installed)
            text += (text.Length > 0 ? " → v" : "AldeNia v") + remoteVersion;
        GameVersionText.Text = text;
    }

    private void InitMusic()
    {
        music.Start();
        RefreshMuteButton();
        MuteButton.Click += (_, _) =>
        {
            music.SetMuted(!music.Muted);
            RefreshMuteButton();
        };
    }

    private void RefreshMuteButton() => MuteButton.Opacity = music.Muted ? 0.4 : 1;

    protected override void OnClosed(EventArgs e)
    {
        cts.Cancel();
        uiTimer.Stop();
        liveTimer?.Stop();
        serverProbeTimer?.Stop();
        music.Dispose();
        base.OnClosed(e);
    }

    private void ShowUninstallPrompt()
    {
        ShowStatusView();
        SetButton(ButtonAction.Uninstall);
        SetStatus(T.UninstallQuestion.ToString(), T.UninstallInfo.ToString(), false);
        ProgressTrack.IsVisible = false;
    }

    /// <summary>Removes the game, the launcher and its shortcuts; refused while the game runs.</summary>
    private async void UninstallNow()
    {
        if (updater.IsInstalledGameRunning)
        {
            DetailText.Text = T.CloseGameFirst.ToString();
            return;
        }
        cts.Cancel();
        Installer.Uninstall();
        SetButton(ButtonAction.None);
        SetStatus(T.Uninstalled.ToString(), T.ThanksForPlaying.ToString(), false);
        ProgressTrack.IsVisible = false;
        await Task.Delay(TimeSpan.FromSeconds(3));
        Close();
    }
}
