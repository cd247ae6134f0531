/*
 * Runs the status and login side of the launcher window: localized texts, the ban and maintenance
 * screens, server probing, live update checks and the login flow. ProbeServerAsync runs every five
 * seconds and also on demand. Its result updates the server indicators and the ready card, then
 * goes to OnServerProbed, which may show a ban or restart the main flow through RunAsync on a
 * fresh cts. LiveTickAsync runs on its own timer and tries a launcher self-update before it checks
 * for a newer game build. EnsureLoggedInAsync reuses a session already checked this run,
 * revalidates a saved one, or shows the login view and waits on loginDone. InitLogin creates
 * serverProbeTimer and InitLive only starts it if it exists, so InitLogin must run first for
 * periodic probing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using AldeNia.Shared.Legal;
using AldeNia.Shared.Localization;
using AldeNia.Shared.Protocol;
using Avalonia.Collections;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;

namespace AldeNia.Launcher;

public partial class MainWindow : Window
{
    /// Druhá instance doručila své argumenty.
    private void HandleForwardedArgs(string[] forwarded)
    {
        // Restores a minimized window and brings it forward. Setting Topmost on and then off
        // raises it above other windows without leaving it pinned there.
        if (WindowState == WindowState.Minimized)
        {
            WindowState = WindowState.Normal;
        }
        Activate();
        Topmost = true;
        Topmost = false;
        // Captured before ApplyLaunchArgs, so it reflects the flow's state when the arguments
        // arrived. Only these finished states restart the flow; otherwise the new flags are just
        // stored.
        bool flowFinished = action is ButtonAction.Play or ButtonAction.Retry
            or ButtonAction.Running or ButtonAction.Elsewhere;
        ApplyLaunchArgs(forwarded);
        if (!flowFinished)
        {
            return;
        }
        // Stiskl P znovu = chce hrát teď. Neblokuj to ani předchozí zjištěním — to se může
        // dotazovat na klienta, u kterého hra zrovna byla, nebo na server bez odpovědi.
        gameWatch++;
        // Cancelling and replacing cts stops any pending work on the old token, so the new
        // RunAsync starts on a fresh one.
        cts.Cancel();
        cts = new CancellationTokenSource();
        RunAsync();
    }

    /// <summary>
    /// Bitmaps are loaded from the app assets once and cached in a static map keyed by the flag
    /// label rather than the language, so languages with the same label share one bitmap.
    /// </summary>
    private static Bitmap Flag(string language)
    {
        string code = GameLanguage.FlagLabel(language);
        if (!flagCache.TryGetValue(code, out Bitmap? bitmap))
        {
            bitmap = new Bitmap(AssetLoader.Open(
                new Uri($"avares://AldeNiaLauncher/Assets/Flags/{code}.png")));
            flagCache[code] = bitmap;
        }
        return bitmap;
    }

    private void InitLanguage()
    {
        // ApplyLanguage is subscribed before the first apply, so later Set calls refresh the UI.
        // ApplyManualLoginLock runs afterwards so the lock state sits on top of the fresh texts.
        LauncherLanguage.Load();
        LauncherLanguage.Changed += ApplyLanguage;
        LauncherVersionText.PointerPressed += (_, _) => OnVersionClicked();
        ApplyLanguage();
        ApplyManualLoginLock();
    }

    private void ReloadLanguageAfterGame()
    {
        // Texts are rebuilt only when Load returns true.
        if (LauncherLanguage.Load())
        {
            ApplyLanguage();
        }
    }

    private void BuildLanguageList()
    {
        // The current language is shown on the button itself and skipped in the list, so the
        // dropdown holds only the alternatives.
        LanguageFlagImage.Source = Flag(LauncherLanguage.Current);
        LanguageNameText.Text = GameLanguage.NativeName(LauncherLanguage.Current);
        LanguageList.Children.Clear();
        foreach (string language in GameLanguage.All)
        {
            if (language == LauncherLanguage.Current)
            {
                continue;
            }
            var row = new Button { Classes = { "serverRow" }, HorizontalAlignment = HorizontalAlignment.Stretch };
            var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
            content.Children.Add(new Image
            {
                Source = Flag(language), Width = 24, Height = 18,
                VerticalAlignment = VerticalAlignment.Center,
            });
            content.Children.Add(new TextBlock
            {
                Text = GameLanguage.NativeName(language), FontSize = 12.5,
                Foreground = Brush.Parse("#EAF3FF"), VerticalAlignment = VerticalAlignment.Center,
            });
            row.Content = content;
            // No text changes here directly. The refresh goes through LauncherLanguage.Changed, to
            // which ApplyLanguage is subscribed, and that also rebuilds this list.
            row.Click += delegate
            {
                LanguageButton.Flyout?.Hide();
                LauncherLanguage.Set(language);
            };
            LanguageList.Children.Add(row);
        }
    }

    private void ApplyLanguage()
    {
        BuildLanguageList();
        ToolTip.SetTip(MuteButton, T.Music.ToString());
        ToolTip.SetTip(LanguageButton, T.Language.ToString());
        TermsTitleText.Text = T.TermsTitle.ToString();
        AcceptEulaText.Text = T.AcceptEula.ToString();
        AcceptPrivacyText.Text = T.AcceptPrivacy.ToString();
        GameFolderLabel.Text = T.GameFolder.ToString();
        BrowseGameDirButton.Content = T.Change.ToString();
        DesktopShortcutCheck.Content = T.DesktopShortcut.ToString();
        ChooseFactionTitleText.Text = T.ChooseFactionTitle.ToString();
        FactionChangeLaterText.Text = T.FactionChangeLater.ToString();
        EarthNameText.Text = GameTerms.FactionEarth.ToString();
        PirateNameText.Text = GameTerms.FactionPirates.ToString();
        PrivacyTitleText.Text = T.PrivacyTitle.ToString();
        DiscordNickBox.Watermark = T.ChooseNick.ToString();
        AcceptRegistrationText.Text = T.AcceptRegistration.ToString();
        RegisterBackButton.Content = T.Back.ToString();
        LogoutButton.Content = T.Logout.ToString();
        ToolTip.SetTip(RegisteredGroup, T.RegisteredPilots.ToString());
        ToolTip.SetTip(OnlineGroup, T.InGameNow.ToString());
        LoginTabButton.Content = T.LoginTab.ToString();
        RegisterTabButton.Content = T.RegisterTab.ToString();
        RememberCheck.Content = T.RememberLogin.ToString();
        DiscordOnlyHintText.Text = T.DiscordOnlyHint.ToString();
        NewsTitleText.Text = T.News.ToString();
        DevlogLinkButton.Content = T.FullDevlog.ToString();
        // A null shownNewsKey means no news has been shown yet, so the loading placeholder is
        // kept. Otherwise the news is rendered again in the new language.
        if (shownNewsKey == null)
        {
            NewsStatusText.Text = T.NewsLoading.ToString();
        }
        else
        {
            ShowNews();
        }
        ConsentText.Text = LegalTexts.RegistrationConsentFor(LauncherLanguage.Current);
        // Terms and install texts are only refreshed while the setup panel is visible.
        // setupInstallMode picks Install over Continue.
        if (SetupPanel.IsVisible)
        {
            TermsText.Text = Installer.LoadTermsText();
            InstallButton.Content = setupInstallMode ? T.Install.ToString() : T.Continue.ToString();
        }
        // Calling SwitchTab with the current tab reapplies the tab-dependent state without
        // changing tabs.
        SwitchTab(registerTab);
        RefreshRegisterButton();
        RefreshActionButtonText();
        RefreshReadyCard();
        // While discordWait is set, the Discord button keeps the text its running flow gave it.
        if (discordWait == null)
        {
            DiscordLoginText.Text = registerTab ? T.DiscordRegister.ToString() : T.DiscordLogin.ToString();
        }
    }

    private void RefreshActionButtonText()
    {
        // Under maintenance RefreshReadyCard sets the button content, so it is not overwritten
        // here. With no action there is nothing to label.
        if (action == ButtonAction.None || ActionButton.Classes.Contains("maintenance"))
        {
            return;
        }
        // Every action not listed, Play included, falls back to the Play label.
        ActionButton.Content =
            action == ButtonAction.Retry ? T.Retry.ToString() :
            action == ButtonAction.Uninstall ? T.UninstallGame.ToString() :
            action == ButtonAction.Running ? T.GameRunning.ToString() :
            action == ButtonAction.Elsewhere ? T.AlreadyPlaying.ToString() :
            T.Play.ToString();
    }

    private void PlaceStatsCard(bool loginScreen)
    {
        StatsCard.HorizontalAlignment = loginScreen ? HorizontalAlignment.Right : HorizontalAlignment.Center;
    }

    /// Pět kliknutí na číslo verze sundá zámek z ručních polí.
    private void OnVersionClicked()
    {
        if (manualLoginUnlocked)
        {
            return;
        }
        // The three-second window is measured from the first click, not the last. Example: clicks
        // at 0, 1 and 2 s count 1, 2, 3. A click at 3.5 s is more than 3 s after the start, so the
        // count restarts at 1 from 3.5 s.
        DateTime now = DateTime.UtcNow;
        if (versionClicks == 0 || (now - versionClickStart).TotalSeconds > 3)
        {
            versionClicks = 0;
            versionClickStart = now;
        }
        // Once unlocked, the early return above makes later clicks no-ops, so the fields stay open
        // for the life of the window.
        if (++versionClicks >= ManualLoginClicks)
        {
            manualLoginUnlocked = true;
            ApplyManualLoginLock();
        }
    }

    private void ApplyManualLoginLock()
    {
        // Locked controls stay visible but cannot be clicked or focused. The Discord-only hint
        // shows only while they are locked, and SwitchTab reapplies the tab state afterwards.
        bool open = manualLoginUnlocked;
        foreach (Control control in new Control[] { LoginTabButton, RegisterTabButton, NickBox,
            PasswordBox, RememberCheck, LoginSubmitButton })
        {
            control.IsHitTestVisible = open;
            control.Focusable = open;
        }
        DiscordOnlyHintText.IsVisible = !open;
        SwitchTab(registerTab);
    }

    private void ShowBanned(string reason)
    {
        // The session is forgotten and sessionCheckedThisRun is reset, so any later login has to
        // revalidate. showingBan makes OnServerProbed and LiveTickAsync skip their normal work.
        LauncherSession.Forget();
        sessionCheckedThisRun = false;
        AccountRow.IsVisible = false;
        showingBan = true;
        ShowStatusView();
        // Uninstall is the only action offered to a banned player.
        SetButton(ButtonAction.Uninstall);
        SetStatus(T.AccessBanned.ToString(), string.Empty, false);
        ProgressTrack.IsVisible = false;
        StatusText.Foreground = Brush.Parse("#FF6B70");
        ShowBanReason(reason);
        SetBanLayout(true);
    }

    /// Hláška o banu má stát uprostřed — sama v tenkém prkýnku vedle se při patnácti
    /// slovech rozpadne do dvanácti řádků a praskne kartu.
    private void SetBanLayout(bool banned)
    {
        // The news card is hidden and the second grid column collapsed to zero width, so the
        // centered status text gets the full width. Passing false restores a star-width column.
        NewsCard.IsVisible = !banned;
        TextAlignment alignment = banned ? TextAlignment.Center : TextAlignment.Left;
        StatusText.TextAlignment = alignment;
        StatusText.FontSize = banned ? 22 : 13;
        DetailText.TextAlignment = alignment;
        MainPanel.ColumnDefinitions[1].Width = banned ? new GridLength(0) : new GridLength(1, GridUnitType.Star);
        MainPanel.HorizontalAlignment = banned ? HorizontalAlignment.Center : HorizontalAlignment.Stretch;
    }

    /// Odstavce se neslučují v jeden souvislý text.
    private void ShowBanReason(string text)
    {
        const string reasonLabel = "Důvod: ";
        // The reason label is searched first, then the first newline; if neither is found, the
        // whole text becomes the head. Example: "Ban. Důvod: spam" gives head "Ban." and reason
        // "spam"; "A\nB\nC" gives head "A" and reason "B\nC".
        int reasonAt = text.IndexOf(reasonLabel, StringComparison.Ordinal);
        int lineBreak = text.IndexOf('\n');
        string head;
        string reason;
        if (reasonAt >= 0)
        {
            head = text.Substring(0, reasonAt).Trim();
            reason = text.Substring(reasonAt + reasonLabel.Length).Trim();
        }
        else if (lineBreak >= 0)
        {
            head = text.Substring(0, lineBreak).Trim();
            reason = text.Substring(lineBreak + 1).Trim();
        }
        else
        {
            head = text.Trim();
            reason = string.Empty;
        }
        var inlines = new InlineCollection
        {
            new Run(head) { Foreground = Brush.Parse("#FF8A8A"), FontWeight = global::Avalonia.Media.FontWeight.SemiBold },
        };
        if (reason.Length > 0)
        {
            // Two line breaks leave an empty line between head and reason. Without a reason only
            // the head is shown.
            inlines.Add(new LineBreak());
            inlines.Add(new LineBreak());
            inlines.Add(new Run(reason) { Foreground = Brush.Parse("#F2C733") });
        }
        DetailText.Inlines = inlines;
    }

    private void OnServerProbed(GameServerClient.ServerStatus status)
    {
        // A ban is shown once, when it first appears. The ban is lifted only by a probe that is
        // online and carries Info, so an offline or empty probe never clears it.
        bool banned = status.Info is { Banned: true };
        if (banned && !showingBan)
        {
            cts.Cancel();
            // The probes run on cts too, and only a probe can see the ban lifted.
            cts = new CancellationTokenSource();
            ShowBanned(status.Info!.BanReason);
        }
        else if (!banned && showingBan && status.Online && status.Info != null)
        {
            // Lifting the ban resets the ban colors, inline text, stored game message and login
            // status, then restarts the main flow on a new token.
            showingBan = false;
            StatusText.Foreground = Brush.Parse("#EAF3FF");
            DetailText.Inlines = null;
            gameMessage = null;
            LoginStatusText.Text = string.Empty;
            SetBanLayout(false);
            cts = new CancellationTokenSource();
            RunAsync();
        }
        else if (showingBan)
        {
            // While a ban is displayed, no other probe result may restart the flow.
            return;
        }
        else if (status.Online && retryWhenServerOnline && action == ButtonAction.Retry)
        {
            // The flag is cleared before restarting, so one request gives at most one automatic
            // retry.
            retryWhenServerOnline = false;
            cts = new CancellationTokenSource();
            RunAsync();
        }
    }

    private void InitLive()
    {
        // The probe timer only exists if InitLogin has run. The immediate probe below fills the
        // indicators without waiting for the first tick.
        serverProbeTimer?.Start();
        _ = ProbeServerAsync();
        liveTimer = new DispatcherTimer(LiveRefreshInterval, DispatcherPriority.Background,
            (_, _) => _ = LiveTickAsync());
        liveTimer.Start();
    }

    private async Task LiveTickAsync()
    {
        // News loading is retried on every tick while newsRequested is set. This sits before the
        // guards, so a ban or an idle state does not stop it.
        if (newsRequested)
        {
            _ = LoadNewsAsync();
        }
        // liveCheckRunning keeps ticks from overlapping, since the checks below await network
        // calls that can outlast the interval.
        if (liveCheckRunning || showingBan || action is ButtonAction.None or ButtonAction.Uninstall)
        {
            return;
        }
        liveCheckRunning = true;
        try
        {
            // Aktualizace launcheru má přednost před kontrolou nové verze hry.
            if (await TrySelfUpdateLiveAsync())
            {
                return;
            }
            // Only two states check for a new build: an idle ready Play screen, and a running game
            // with no update yet scheduled. In any other state the condition short-circuits before
            // any network call.
            bool idleReady = readySince.HasValue && action == ButtonAction.Play;
            bool inGame = action == ButtonAction.Running && !updateAfterGame;
            if ((!idleReady && !inGame) || !await IsNewerGameBuildOutAsync())
            {
                return;
            }
            // Checked again because action may change while the manifest is awaited. On an idle
            // ready screen, rerunning the flow picks up the new build.
            if (readySince.HasValue && action == ButtonAction.Play)
            {
                cts = new CancellationTokenSource();
                RunAsync();
                return;
            }
            if (action == ButtonAction.Running)
            {
                // During play the update is only scheduled. updateAfterGame also stops later ticks
                // from checking again.
                updateAfterGame = true;
                ShowReadyLine(T.GameRunning.ToString(), T.NewVersionAfterClose.ToString());
            }
        }
        finally
        {
            liveCheckRunning = false;
        }
    }

    private async Task<bool> TrySelfUpdateLiveAsync()
    {
        LauncherManifest? newLauncher;
        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            // The 20-second timeout covers only the check. ApplyAsync below gets no cancellation
            // and ignores progress.
            newLauncher = await LauncherSelfUpdater.CheckAsync(timeout.Token);
        }
        catch (Exception)
        {
            // Manifest neodpověděl — zkusí se to v dalším kole, hru to netřese.
            return false;
        }
        // A version that failed to apply is skipped; any newer version is tried again.
        if (newLauncher == null || newLauncher.Version == liveSelfUpdateFailed)
        {
            return false;
        }
        if (await LauncherSelfUpdater.ApplyAsync(newLauncher, _ => { }, CancellationToken.None))
        {
            return true; // už běží nová
        }
        // Verze, kterou se nepodařilo nasadit, se v dalších kolech znovu nezkouší.
        liveSelfUpdateFailed = newLauncher.Version;
        return false;
    }

    private async Task<bool> IsNewerGameBuildOutAsync()
    {
        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            // Both requests share one 20-second budget.
            Manifest latest = await updater.FetchManifestAsync(timeout.Token);
            if (!updater.DiffersFromInstall(latest))
            {
                return false;
            }
            string? required = await updater.FetchRequiredVersionAsync(timeout.Token);
            // A build is reported when no required version is published, or when VersionGate does
            // not flag it as outdated against that version.
            return required == null || !VersionGate.IsOutdated(latest.Version, required);
        }
        catch (Exception)
        {
            // Jakákoli chyba sítě se bere jako "nic se nezměnilo", ne jako důvod svrhnout hotovou hru.
            return false;
        }
    }

    private void RefreshReadyCard()
    {
        // Priority order: account in use elsewhere, game running, then the ready Play screen with
        // its maintenance variants, a stored ready line, and the last game detail.
        if (action == ButtonAction.Elsewhere)
        {
            ShowReadyLine(T.AccountInSpace.ToString(), T.AccountInSpaceInfo.ToString());
            return;
        }
        if (action == ButtonAction.Running)
        {
            ShowReadyLine(T.GameRunning.ToString(),
                updateAfterGame ? T.NewVersionAfterClose.ToString() : T.LauncherWaits.ToString());
            return;
        }
        if (!readySince.HasValue || action != ButtonAction.Play)
        {
            return;
        }
        // Play is blocked only when the server is online, in maintenance and this player is not
        // allowed in. An offline server never blocks the button.
        bool blocked = serverStatus.Online && serverStatus.Maintenance && !serverStatus.MayPlayDuringMaintenance;
        ActionButton.Classes.Set("maintenance", blocked);
        ActionButton.IsEnabled = !blocked;
        ActionButton.Content = blocked ? T.MaintenanceTitle.ToString() : T.Play.ToString();
        if (serverStatus.Online && serverStatus.Maintenance && serverStatus.MayPlayDuringMaintenance)
        {
            ShowReadyLine(T.MaintenanceTitle.ToString(),
                serverStatus.IsAdmin ? T.MaintenanceAdmin.ToString() : T.MaintenanceWhitelist.ToString());
        }
        else if (serverStatus.Online && serverStatus.Maintenance)
        {
            // The end time is added in local HH:mm only when a positive Unix time is known. Zero
            // or less adds no suffix.
            string until = serverStatus.MaintenanceEndUnixSeconds > 0
                ? T.MaintenanceEndAt.Format(DateTimeOffset.FromUnixTimeSeconds(serverStatus.MaintenanceEndUnixSeconds)
                    .ToLocalTime().ToString("HH:mm"))
                : "";
            ShowReadyLine(T.MaintenanceTitle.ToString(), T.MaintenancePlayAfter.ToString() + until);
        }
        else if (readyLine is { } line)
        {
            ShowReadyLine(line.Status, line.Detail);
        }
        else if (readyDetail != null)
        {
            ShowReadyLine(T.GameEnded.ToString(), readyDetail);
        }
        else
        {
            ProgressGroup.IsVisible = false;
        }
    }

    private void ShowReadyLine(string status, string detail)
    {
        ProgressGroup.IsVisible = true;
        ProgressTrack.IsVisible = false;
        StatusText.Text = status;
        DetailText.Text = detail;
    }

    private void ApplyLaunchArgs(string[] launchArgs)
    {
        // Both flags are reset on every call to what this argument set contains, so forwarded
        // arguments replace earlier ones.
        startedByGame = launchArgs.Contains("--from-game");
        autoPlayAfterUpdate = launchArgs.Contains("--autoplay");
        // --message expects the next argument to be Base64-encoded UTF-8. Without a following
        // argument, or if decoding fails, gameMessage keeps its previous value.
        int messageKey = Array.IndexOf(launchArgs, "--message");
        if (messageKey >= 0 && messageKey + 1 < launchArgs.Length)
        {
            try
            {
                gameMessage = Encoding.UTF8.GetString(Convert.FromBase64String(launchArgs[messageKey + 1]));
            }
            catch (FormatException)
            {
                // Poškozený nebo ručně zkrácený argument nemá bránit běžnému přihlášení.
            }
        }
        // --logout clears the saved session and the per-run check, the same way a ban does.
        if (launchArgs.Contains("--logout"))
        {
            LauncherSession.Forget();
            sessionCheckedThisRun = false;
            AccountRow.IsVisible = false;
        }
    }

    private void InitLogin()
    {
        ApplyLaunchArgs(args);
        LoginTabButton.Click += (_, _) => SwitchTab(false);
        RegisterTabButton.Click += (_, _) => SwitchTab(true);
        LoginSubmitButton.Click += (_, _) => SubmitLoginForm();
        DiscordLoginButton.Click += OnDiscordLoginClicked;
        NickBox.KeyDown += OnFormKeyDown;
        PasswordBox.KeyDown += OnFormKeyDown;
        LogoutButton.Click += OnLogoutClicked;
        FactionEarthButton.Click += delegate { ChooseFaction("ZEMĚ"); };
        FactionPirateButton.Click += delegate { ChooseFaction("PIRÁTI"); };
        AcceptDataCheck.IsCheckedChanged += delegate { RefreshRegisterButton(); };
        DiscordNickBox.TextChanged += delegate { RefreshRegisterButton(); };
        RegisterBackButton.Click += delegate { CloseRegisterPanel(null); };
        RegisterConfirmButton.Click += OnRegisterConfirmClicked;
        EuropeOneButton.Click += OnEuropeOneClicked;
        // The timer is only created here; InitLive starts it.
        serverProbeTimer = new DispatcherTimer(TimeSpan.FromSeconds(5), DispatcherPriority.Background,
            (_, _) => _ = ProbeServerAsync());
    }

    private async Task ProbeServerAsync()
    {
        // Only one probe runs at a time. Calls made while one is running return at once instead of
        // queuing.
        if (serverProbeRunning)
        {
            return;
        }
        serverProbeRunning = true;
        try
        {
            // The probe runs on cts, so cancelling the main flow cancels it too. Cancellation is
            // swallowed and leaves the indicators unchanged.
            GameServerClient.ServerStatus status = await GameServerClient.ProbeAsync(cts.Token);
            string color = !status.Online ? "#E64040" : status.Maintenance ? "#F2C733" : "#4DD966";
            string text = !status.Online ? T.Offline.ToString() :
                status.Maintenance ? T.Maintenance.ToString() : T.Online.ToString();
            ServerDot.Fill = ServerListDot.Fill = ReadyServerDot.Fill = Brush.Parse(color);
            ServerListStateText.Text = ReadyServerStateText.Text = ServerStateText.Text = text;
            // serverStatus is stored before RefreshReadyCard, which reads it to decide on
            // maintenance blocking.
            serverStatus = status;
            RefreshReadyCard();
            ApplyLiveInfo(status.Info);
            OnServerProbed(status);
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            serverProbeRunning = false;
        }
    }

    private async void OnEuropeOneClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // The guard keeps repeated clicks from stacking delays. The offline text shows for two
        // seconds, then the label is restored.
        if (europeOneMessageShowing)
        {
            return;
        }
        europeOneMessageShowing = true;
        EuropeOneText.Text = T.ServerOffline.ToString();
        EuropeOneText.Foreground = Brush.Parse("#E64040");
        await Task.Delay(TimeSpan.FromSeconds(2));
        EuropeOneText.Text = "EUROPE 1";
        EuropeOneText.Foreground = Brush.Parse("#EAF3FF");
        europeOneMessageShowing = false;
    }

    /// Přihlašovací okno se ukáže jen tehdy, když to nejde bez hráče: nikdy nepřihlášen, nebo
    /// ho server výslovně poslal pryč.
    private async Task EnsureLoggedInAsync(CancellationToken ct)
    {
        // gameMessage is taken once and cleared, so it is never shown twice.
        string? message = gameMessage;
        gameMessage = null;
        // Jednorázové vysvětlení odchodu ze hry nemá znít jako stálý stav nového přihlášení.
        if (message != null && message.Contains(AccessBannedMarker, StringComparison.Ordinal))
        {
            message = null;
        }
        if (!LauncherSession.IsLoggedIn)
        {
            // A saved session is loaded only if none is in memory. The migration runs after this,
            // so a saved session counts as logged in.
            LauncherSession.TryLoad();
        }
        RunLoginMigrationOnce();
        // A session already validated this run skips the server call. A new game message replaces
        // pendingDetail only when one exists.
        if (LauncherSession.IsLoggedIn && sessionCheckedThisRun)
        {
            ShowAccount();
            pendingDetail = message ?? pendingDetail;
            return;
        }
        if (LauncherSession.IsLoggedIn)
        {
            SetStatus(T.LoggingInTitle.ToString(), LauncherSession.Nickname, true);
            // A successful auth stores the returned token and nickname and keeps the existing
            // Remember choice.
            LauncherAuthResult auth = await GameServerClient.LauncherAuthAsync(
                new LauncherAuthRequest { SessionToken = LauncherSession.Token }, ct);
            if (auth.Success)
            {
                LauncherSession.Set(auth.SessionToken, auth.Nickname, LauncherSession.Remember);
                sessionCheckedThisRun = true;
                ShowAccount();
                if (message != null)
                {
                    pendingDetail = message;
                }
                return;
            }
            // A failure that is not a definitive rejection, such as a network error, throws and
            // keeps the stored session for a later attempt.
            if (!IsLoginRejection(auth))
            {
                throw new LoginUnavailableException(auth.ErrorMessage);
            }
            // Server přihlášení odmítl: session se zapomene a hláška se ukáže v přihlášení.
            LauncherSession.Forget();
            // A message from the game takes precedence over the server's rejection text.
            message ??= auth.ErrorMessage;
        }
        // A fresh completion source is used for each wait. Cancelling ct cancels it, so the await
        // throws, and the registration is dropped once the wait ends. Other code has to complete
        // loginDone.
        loginDone = new TaskCompletionSource();
        using (ct.Register(() => loginDone.TrySetCanceled()))
        {
            ShowLoginView(message);
            await loginDone.Task;
        }
        sessionCheckedThisRun = true;
        ShowStatusView();
        ShowAccount();
    }

    /// Jednorázová migrace: nepřihlášenému hráči se smaže nainstalovaná hra. Když smazání
    /// selže, značka se nevytvoří a zkusí se to příště.
    private static string LoginMigrationMarker => Path.Combine(LauncherPaths.DataRoot, "login_migration.done");

    private void RunLoginMigrationOnce()
    {
        // The marker file means the migration has finished and is never repeated.
        if (File.Exists(LoginMigrationMarker))
        {
            return;
        }
        // The installed game is deleted only for a player who is not logged in and has installed
        // files. If deletion fails, no marker is written and the next call tries again.
        if (!LauncherSession.IsLoggedIn && updater.Local.Files.Count > 0 && !updater.DeleteInstalledGame())
        {
            return;
        }
        try
        {
            Directory.CreateDirectory(LauncherPaths.DataRoot);
            // A failed marker write is ignored; the check then simply runs again on the next call.
            File.WriteAllText(LoginMigrationMarker, DateTime.UtcNow.ToString("O"));
        }
        catch (Exception)
        {
        }
        // The version text is refreshed because the game may have just been deleted.
        RefreshGameVersionText(null);
    }

    /// <summary>
    /// Matched ordinally against messages from the game; a message containing it is dropped in
    /// EnsureLoggedInAsync.
    /// </summary>
    private const string AccessBannedMarker = "zakázaný přístup";

    private static bool IsLoginRejection(LauncherAuthResult result)
    {
        // An error code takes precedence. Results without one fall back to matching the message
        // text.
        if (result.ErrorCode.Length > 0)
        {
            return AuthErrorCodes.IsDefinitiveRejection(result.ErrorCode);
        }
        return IsLoginRejection(result.ErrorMessage);
    }

    private static bool IsMaintenance(LauncherAuthResult result)
    {
        // Maintenance is recognized by the error code or by an exact match of the message text.
        return result.ErrorCode == AuthErrorCodes.Maintenance || result.ErrorMessage == MaintenanceText;
    }

    private static bool IsLoginRejection(string message)
    {
        // An exact match on the expired-token text or ordinal, case-sensitive substring matches
        // decide. Any other message counts as a temporary failure.
        return message == TokenExpiredText
            || message.Contains("zrušen", StringComparison.Ordinal)
            || message.Contains("zakázaný", StringComparison.Ordinal);
    }

    private void ShowLoginView(string? message)
    {
        // Only the exact maintenance text is replaced by the localized maintenance info and drawn
        // in a different color. Other messages go through DisplayServerMessage.
        bool maintenance = message == MaintenanceText;
        if (maintenance)
        {
            message = T.MaintenanceLoginInfo.ToString();
        }
        else if (message != null)
        {
            message = DisplayServerMessage(message);
        }
        StatusView.IsVisible = false;
        LoginView.IsVisible = true;
        PlaceStatsCard(true);
        AccountRow.IsVisible = false;
        SetLoginBusy(false);
        LoginStatusText.Text = message ?? string.Empty;
        LoginStatusText.Foreground = Brush.Parse(maintenance ? "#F2C733" : "#FF8A8A");
        SwitchTab(registerTab);
        // Focus goes to the nickname field only when the manual fields are unlocked, because
        // locked ones are not focusable.
        if (manualLoginUnlocked)
        {
            NickBox.Focus();
        }
        // Probing on entry refreshes the server state shown beside the login form right away.
        _ = ProbeServerAsync();
    }
}
