/*
 * Drives the launcher window's sign-in, Discord sign-in, account creation and live status display.
 * These are partial pieces of one MainWindow class that share fields such as loginBusy,
 * registerTab, pendingDiscord, action and cts. SubmitLoginForm validates the form, then either
 * sends credentials through LoginAsync or opens the register panel. Discord sign-in runs the
 * browser flow first and falls back to the register panel when the server reports no linked
 * account. Status replies feed ApplyLiveInfo, which sets the counters that AnimateLiveStats rolls
 * and may switch the action button between Play and Elsewhere.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using AldeNia.Shared.Localization;
using AldeNia.Shared.Protocol;

namespace AldeNia.Launcher;

public partial class MainWindow
{
    private void ShowStatusView()
    {
        LoginView.IsVisible = false;
        StatusView.IsVisible = true;
        PlaceStatsCard(false);
    }

    /// <summary>
    /// Only these two known server lines are localized here; other server
    /// messages remain unchanged.
    /// </summary>
    private static string DisplayServerMessage(string message) => message switch
    {
        TokenExpiredText => T.TokenExpired.ToString(),
        MaintenanceText => T.MaintenanceLoginInfo.ToString(),
        _ => message
    };
}

public partial class MainWindow
{
    /// <summary>
    /// The nickname text is set even when logged out; only the row's visibility follows the login
    /// state. ProbeServerAsync is started without being awaited.
    /// </summary>
    private void ShowAccount()
    {
        AccountText.Text = LauncherSession.Nickname;
        AccountRow.IsVisible = LauncherSession.IsLoggedIn;
        ProbeServerAsync();
    }

    /// <summary>
    /// The pill moves right by its own width to sit under the register tab. While manual login is
    /// locked, both watermarks show the disabled texts on either tab. The MaxLength values of 14
    /// and 20 match the limits checked in SubmitLoginForm.
    /// </summary>
    private void SwitchTab(bool register)
    {
        registerTab = register;
        LoginTabButton.Classes.Set("active", !register);
        RegisterTabButton.Classes.Set("active", register);
        TabPill.RenderTransform = Avalonia.Media.Transformation.TransformOperations.Parse(
            register ? $"translateX({TabPill.Width}px)" : "translateX(0px)");
        LoginSubmitButton.Content = register ? T.RegisterTab.ToString() : T.LoginTab.ToString();
        DiscordLoginText.Text = register ? T.DiscordRegister.ToString() : T.DiscordLogin.ToString();
        NickBox.Watermark = !manualLoginUnlocked ? T.NickDisabled.ToString() : register ? T.ChooseNick.ToString() : T.Nick.ToString();
        PasswordBox.Watermark = !manualLoginUnlocked ? T.PasswordDiscordOnly.ToString() : register ? T.PasswordMin.ToString() : T.Password.ToString();
        NickBox.MaxLength = register ? 14 : 20;
    }

    private void OnFormKeyDown(object? sender, KeyEventArgs e)
    {
        // Handled stops Enter from reaching other handlers after it has submitted the form.
        if (e.Key == Key.Enter)
        {
            e.Handled = true;
            SubmitLoginForm();
        }
    }

    /// <summary>
    /// The busy flag is shared with SetRegisterBusy, which writes the same field for the register
    /// panel.
    /// </summary>
    private void SetLoginBusy(bool busy)
    {
        loginBusy = busy;
        LoginSubmitButton.IsEnabled = DiscordLoginButton.IsEnabled = !busy;
        LoginTabButton.IsEnabled = RegisterTabButton.IsEnabled = !busy;
        NickBox.IsEnabled = PasswordBox.IsEnabled = RememberCheck.IsEnabled = !busy;
    }

    private void ShowLoginError(string text)
    {
        // A maintenance reply here is shown as the registration-specific text, not the generic
        // maintenance login info that DisplayServerMessage would give.
        text = text == MaintenanceText
            ? T.MaintenanceNoRegistration.ToString()
            : DisplayServerMessage(text);
        LoginStatusText.Foreground = Brush.Parse("#FF8A8A");
        LoginStatusText.Text = text;
    }

    private void ShowLoginProgress(string text)
    {
        LoginStatusText.Foreground = Brush.Parse("#61EB73");
        LoginStatusText.Text = text;
    }

    private async void SubmitLoginForm()
    {
        // Nothing happens while a request is running, or when no login is awaited.
        if (loginBusy || loginDone == null)
            return;
        // The nickname is trimmed but the password is not, so " ab " counts as 2 characters and is
        // rejected. On the register tab 15 characters is too long, while on the login tab up to 20
        // is accepted.
        string nick = (NickBox.Text ?? string.Empty).Trim();
        string password = PasswordBox.Text ?? string.Empty;
        int maxNick = registerTab ? 14 : 20;
        if (nick.Length < 3 || nick.Length > maxNick)
        {
            ShowLoginError(registerTab ? T.NickLengthRegister.ToString() : T.NickMin.ToString());
            return;
        }
        if (password.Length < 6)
        {
            ShowLoginError(registerTab ? T.PasswordShort.ToString() : T.PasswordWrong.ToString());
            return;
        }
        // Registration does not contact the server here. Clearing pendingDiscord opens the panel
        // in its plain form, with the Discord nickname row hidden.
        if (registerTab)
        {
            pendingDiscord = null;
            OpenRegisterPanel();
            return;
        }
        await LoginAsync(new LauncherAuthRequest
        {
            Username = nick,
            Password = password
        }, T.LoggingIn.ToString());
    }

    /// <summary>
    /// One round trip identified by the selected credential. Success completes the
    /// pending login; other server diagnostics stay in the launcher UI.
    /// </summary>
    private async Task<LauncherAuthResult?> LoginAsync(LauncherAuthRequest request, string progressText)
    {
        SetLoginBusy(true);
        ShowLoginProgress(progressText);
        try
        {
            // Returns null on success, cancellation or an unreachable server. A failed reply is
            // returned so that callers can inspect DiscordNotLinked.
            LauncherAuthResult result = await GameServerClient.LauncherAuthAsync(request, cts.Token);
            if (result.Success)
            {
                // A Discord login is always remembered; a password login is remembered only when
                // the checkbox is ticked.
                bool remember = RememberCheck.IsChecked is true || request.DiscordTicket.Length > 0;
                LauncherSession.Set(result.SessionToken, result.Nickname, remember);
                PasswordBox.Text = string.Empty;
                LoginStatusText.Text = string.Empty;
                // The busy state is left set after success, so the form stays disabled while the
                // pending login continues.
                loginDone?.TrySetResult();
                return null;
            }
            SetLoginBusy(false);
            // The not-linked error is not shown because the Discord caller opens the register
            // panel instead.
            if (!result.DiscordNotLinked)
                ShowLoginError(result.ErrorMessage);
            return result;
        }
        catch (GameServerClient.UnreachableException ex)
        {
            SetLoginBusy(false);
            ShowLoginError(ex.Message + T.CheckInternet);
            return null;
        }
        catch (OperationCanceledException)
        {
            // On cancellation the busy state and status text are left as they are.
            return null;
        }
    }

    private async void OnDiscordLoginClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // A second click while the browser flow is pending cancels that wait instead of starting
        // another one.
        if (discordWait is { } waiting)
        {
            waiting.Cancel();
            return;
        }
        if (loginBusy || loginDone == null)
            return;
        SetLoginBusy(true);
        discordWait = CancellationTokenSource.CreateLinkedTokenSource(cts.Token);
        // Re-enabled after SetLoginBusy disabled it, so the same button can act as Cancel.
        DiscordLoginButton.IsEnabled = true;
        DiscordLoginText.Text = T.DiscordCancel.ToString();
        ShowLoginProgress(T.DiscordFinishInBrowser.ToString());
        DiscordLogin.Result discord;
        LauncherAuthResult? result;
        try
        {
            discord = await DiscordLogin.RunAsync(OpenUrl, discordWait.Token);
        }
        catch (OperationCanceledException)
        {
            // Only a user cancel, where cts itself is still live, resets the form. A window-wide
            // cancellation leaves it untouched.
            if (!cts.IsCancellationRequested)
            {
                SetLoginBusy(false);
                LoginStatusText.Text = string.Empty;
            }
            return;
        }
        catch (Exception ex)
        {
            SetLoginBusy(false);
            ShowLoginError(ex.Message);
            return;
        }
        finally
        {
            // Runs on every path, so the next click starts a fresh flow rather than trying to
            // cancel a disposed source.
            discordWait?.Dispose();
            discordWait = null;
            DiscordLoginText.Text = registerTab ? T.DiscordRegister.ToString() : T.DiscordLogin.ToString();
        }
        // Brings the window back to the front after the user finished in the browser.
        Activate();
        result = await LoginAsync(new LauncherAuthRequest
        {
            DiscordTicket = discord.Ticket,
            DiscordVerifier = discord.Verifier
        }, T.LoggingInDiscord.ToString());
        // A null result means success or cancellation. Keeping the Discord result lets the
        // register panel show the nickname row and send the same ticket later.
        if (result is { DiscordNotLinked: true })
        {
            pendingDiscord = discord;
            LoginStatusText.Text = string.Empty;
            DiscordNickLabel.Text = result.DiscordName.Length > 0
                ? T.DiscordNoAccountNamed.Format(result.DiscordName)
                : T.DiscordNoAccount.ToString();
            OpenRegisterPanel();
        }
    }

    /// <summary>
    /// Opens the dedicated account-creation panel. When a Discord login has no account
    /// yet, the nickname typed in the login form is offered as the chosen nickname here.
    /// </summary>
    private void OpenRegisterPanel()
    {
        // The faction choice and data consent are reset on every opening, so each registration
        // starts unconfirmed.
        chosenFaction = null;
        FactionEarthButton.Classes.Set("selected", false);
        FactionPirateButton.Classes.Set("selected", false);
        AcceptDataCheck.IsChecked = false;
        DiscordNickRow.IsVisible = pendingDiscord != null;
        DiscordNickBox.Text = pendingDiscord != null ? (NickBox.Text ?? string.Empty).Trim() : string.Empty;
        RegisterStatusText.Text = string.Empty;
        // Also clears loginBusy. The confirm button starts disabled because no faction is chosen
        // yet.
        SetRegisterBusy(false);
        MainPanel.IsVisible = false;
        HeroImage.IsVisible = false;
        GameVersionText.IsVisible = false;
        RegisterPanel.IsVisible = true;
    }

    /// <summary>
    /// Returns to the login form and shows the given error there, if any.
    /// </summary>
    private void CloseRegisterPanel(string? loginError)
    {
        RegisterPanel.IsVisible = false;
        MainPanel.IsVisible = true;
        HeroImage.IsVisible = true;
        GameVersionText.IsVisible = true;
        // Dropping the pending Discord result means a later plain registration is not tied to that
        // ticket.
        pendingDiscord = null;
        if (loginError != null)
            ShowLoginError(loginError);
    }

    private void ChooseFaction(string faction)
    {
        // These two strings are the same faction values that ApplyLiveInfo compares. Any other
        // string deselects both buttons but still counts as a chosen faction.
        chosenFaction = faction;
        FactionEarthButton.Classes.Set("selected", faction == "ZEMĚ");
        FactionPirateButton.Classes.Set("selected", faction == "PIRÁTI");
        RefreshRegisterButton();
    }

    private void RefreshRegisterButton()
    {
        // A Discord registration needs at least 3 trimmed characters in its own nickname box. A
        // plain registration uses the nickname already validated in the login form.
        bool nickOk = pendingDiscord == null || (DiscordNickBox.Text ?? string.Empty).Trim().Length >= 3;
        RegisterConfirmButton.IsEnabled = !loginBusy
            && chosenFaction != null
            && AcceptDataCheck.IsChecked is true
            && nickOk;
        RegisterConfirmButton.Content = chosenFaction == null ? T.ChooseFactionButton.ToString() : T.CreateAccount.ToString();
    }

    private void SetRegisterBusy(bool busy)
    {
        // Writes the same loginBusy flag as SetLoginBusy, so RefreshRegisterButton disables
        // confirmation during a request.
        loginBusy = busy;
        RegisterBackButton.IsEnabled = !busy;
        FactionEarthButton.IsEnabled = FactionPirateButton.IsEnabled =
            AcceptDataCheck.IsEnabled = DiscordNickBox.IsEnabled = !busy;
        RefreshRegisterButton();
    }
}

public partial class MainWindow
{
    /// <summary>
    /// Shows a transient unavailable state without permanently replacing
    /// the Play action selected by GetStatus. A newer response or another
    /// action cancels this flash sequence.
    /// </summary>
    private async void FlashUnavailable()
    {
        // Each call takes a new generation number. An older loop sees the mismatch and stops, and
        // it also skips the final reset so it cannot undo a newer sequence.
        int flash = ++unavailableFlash;
        for (int i = 0; i < 6; i++)
        {
            if (flash != unavailableFlash || action != ButtonAction.Play) break;
            ActionButton.Content = T.Unavailable.ToString();
            ActionButton.Classes.Set("unavailable", i % 2 == 0);
            // Six steps alternate between 420 ms highlighted and 260 ms plain, about 2040 ms in
            // total.
            await Task.Delay(i % 2 == 0 ? 420 : 260);
        }
        if (flash == unavailableFlash)
        {
            ActionButton.Classes.Set("unavailable", false);
            // The Play text is restored only if no other action replaced Play during the flash.
            if (action == ButtonAction.Play) ActionButton.Content = T.Play.ToString();
        }
    }
}

public partial class MainWindow
{
    private void OnLogoutClicked(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // Cancelling the old source ends pending awaits, which LoginAsync treats as a silent
        // return. The new source is created before RunAsync, so the restarted flow does not begin
        // already cancelled.
        cts.Cancel();
        LauncherSession.Forget();
        sessionCheckedThisRun = false;
        AccountRow.IsVisible = false;
        cts = new CancellationTokenSource();
        RunAsync();
    }
}

public partial class MainWindow
{
    /// <summary>
    /// Applies the optional live counters, presence and profile of a status
    /// reply. An explicit current already-playing result overrides the
    /// generic ready state.
    /// </summary>
    private void ApplyLiveInfo(AldeNia.Shared.Protocol.LauncherStatusResult info)
    {
        // Replies without extras leave the stats card and the profile as they were.
        if (info == null || !info.HasExtras) return;
        StatsCard.IsVisible = true;
        SetCounter(registeredCounter, info.RegisteredCount);
        SetCounter(onlineCounter, info.OnlineCount);
        // Presence is applied only for a logged-in session; an anonymous observer is always
        // treated as not playing.
        ApplyAlreadyPlaying(info.AlreadyPlaying && LauncherSession.IsLoggedIn);
        if (info.HasProfile && LauncherSession.IsLoggedIn)
        {
            // The rank is clamped so the asset name stays within rank_00 to rank_11. For example,
            // rank 15 loads rank_11.png.
            int rank = Math.Clamp(info.Rank, 0, 11);
            bool pirates = info.Faction == "PIRÁTI";
            AccountText.Text = info.Nickname;
            AccountLevelText.Text = info.Level.ToString(CultureInfo.InvariantCulture);
            AccountLevelBadge.IsVisible = info.Level > 0;
            AccountFactionImage.Source = LoadBitmap(pirates ? "faction_pirati.png" : "faction_zeme.png");
            AccountFactionText.Text = (pirates ? GameTerms.FactionPirates : GameTerms.FactionEarth).ToString();
            // Each group is shown only when its image loaded, since LoadBitmap returns null on
            // failure.
            AccountFactionGroup.IsVisible = AccountFactionImage.Source != null;
            AccountRankImage.Source = LoadBitmap($"Ranks/rank_{rank:00}.png");
            AccountRankText.Text = GameTerms.RankName(rank).ToString();
            AccountRankGroup.IsVisible = AccountRankImage.Source != null;
        }
    }

    /// <summary>
    /// Presence belongs to the authenticated account, not to an anonymous
    /// server observer.
    /// </summary>
    private void ApplyAlreadyPlaying(bool playingElsewhere)
    {
        // Switches to Elsewhere only from Play, and not while the locally installed game is
        // running.
        if (playingElsewhere && action == ButtonAction.Play && !updater.IsInstalledGameRunning)
        {
            SetButton(ButtonAction.Elsewhere);
            ShowReadyLine(T.AccountInSpace.ToString(), T.AccountInSpaceInfo.ToString());
        }
        else if (!playingElsewhere && action == ButtonAction.Elsewhere)
        {
            SetButton(ButtonAction.Play);
            // Once the stale presence clears, ready is the exact fallback state.
            readySince = DateTime.UtcNow;
            RefreshReadyCard();
        }
    }
}

public partial class MainWindow
{
    /// <summary>
    /// The launcher only retains the current and previous value so the digits can
    /// roll in the same direction as the change.
    /// </summary>
    private static void SetCounter(LiveCounter counter, int value)
    {
        // A negative Shown value marks a counter that has never been set. The first value appears
        // at once, without a roll.
        if (counter.Shown < 0)
        {
            counter.Shown = counter.From = counter.Target = value;
            return;
        }
        // Repeating the current target is ignored, so a roll in progress is not restarted.
        if (value == counter.Target)
            return;
        // Starting from the value shown mid-roll keeps the motion continuous when a new target
        // arrives during an animation.
        counter.From = counter.Shown;
        counter.Target = value;
        counter.ChangedAt = DateTime.UtcNow;
    }

    /// <summary>Eased roll from the last shown value to the server's target.</summary>
    private void AnimateLiveStats()
    {
        // Counters and glow are not updated while the stats card is hidden.
        if (!StatsCard.IsVisible)
            return;
        RollCounter(registeredCounter, RegisteredText);
        RollCounter(onlineCounter, OnlineText);
        // Slow breathing glow marks the online light as live, not static decoration.
        double t = DateTime.UtcNow.TimeOfDay.TotalSeconds;
        // The sine has a 2-second period, so the opacity swings between 0.25 and 1.0.
        OnlineGlow.Opacity = 0.25 + 0.75 * (0.5 + 0.5 * Math.Sin(t * Math.PI));
    }

    private static void RollCounter(LiveCounter counter, TextBlock text)
    {
        double age = (DateTime.UtcNow - counter.ChangedAt).TotalSeconds;
        double progress = Math.Clamp(age / CounterRollSeconds, 0.0, 1.0);
        // Cubic ease-out front-loads the change: at progress 0.5, eased is 0.875. A roll from 100
        // to 200 therefore shows 187.5, which rounds to 188.
        double eased = 1.0 - Math.Pow(1.0 - progress, 3);
        counter.Shown = counter.From + (counter.Target - counter.From) * eased;
        // "#,0" groups thousands with commas, which are then replaced by spaces, so 12345 is shown
        // as "12 345".
        string display = ((int)Math.Round(counter.Shown))
            .ToString("#,0", CultureInfo.InvariantCulture).Replace(',', ' ');
        if (text.Text != display)
            text.Text = display;

        // The colour flash fades out shortly after the roll, then the
        // text returns to the resting counter brush.
        double flashAge = Math.Clamp(1.0 - age / CounterFlashSeconds, 0.0, 1.0);
        // The flash fades linearly from full strength to zero over CounterFlashSeconds. It is
        // green when the target is at or above the start value and red when it is below, and each
        // RGB channel is blended toward the resting colour.
        if (flashAge > 0.0)
        {
            Color flashColor = counter.Target >= counter.From
                ? Color.Parse("#7CF29A") : Color.Parse("#FF8A8A");
            Color resting = Color.Parse("#EAF3FF");
            text.Foreground = new SolidColorBrush(Color.FromRgb(
                (byte)(resting.R + (flashColor.R - resting.R) * flashAge),
                (byte)(resting.G + (flashColor.G - resting.G) * flashAge),
                (byte)(resting.B + (flashColor.B - resting.B) * flashAge)));
        }
        else if (!ReferenceEquals(text.Foreground, CounterBrush))
            text.Foreground = CounterBrush;
    }
}

public partial class MainWindow
{
    /// <summary>
    /// Loads an asset image once and keeps it cached for the lifetime of the
    /// launcher; returns null when it cannot be loaded.
    /// </summary>
    private static Bitmap? LoadBitmap(string path)
    {
        // Only successful loads are cached, so a missing image is attempted again on every call.
        if (bitmapCache.TryGetValue(path, out Bitmap? cached))
            return cached;
        try
        {
            // Missing or unreadable images omit only that faction or rank image group.
            using Stream stream = Avalonia.Platform.AssetLoader.Open(
                new Uri("avares://AldeNiaLauncher/Assets/" + path));
            var bitmap = new Bitmap(stream);
            bitmapCache[path] = bitmap;
            return bitmap;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
