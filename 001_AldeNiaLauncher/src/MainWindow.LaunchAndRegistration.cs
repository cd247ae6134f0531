/*
 * Runs the two server-auth flows behind the main window's buttons: launching the game with a fresh
 * launch ticket, and creating an account with either a password or a pending Discord ticket. Both
 * call GameServerClient.LauncherAuthAsync with the shared cts token and store the returned session
 * through LauncherSession on success. Failures are sorted by kind: maintenance, rejected login,
 * unreachable server, cancellation (ignored) and anything else. Each kind leaves the window with a
 * usable button or a status message.
 */
using Avalonia.Controls;
using Avalonia.Media;
using AldeNia.Shared.Protocol;

namespace AldeNia.Launcher;

public partial class MainWindow : Window
{
    private enum ButtonAction
    {
        None,
        Play,
        Retry,
        Uninstall,
        Running,
        Elsewhere,
    }

    private sealed class LoginUnavailableException : Exception
    {
        public LoginUnavailableException(string message) : base(message) { }
    }

    private sealed class LiveCounter
    {
        public double From;
        public int Target;
        public double Shown = -1;
        public DateTime ChangedAt = DateTime.MinValue;
    }

    /// <summary>
    /// Disables the button, then asks for a launch ticket using the stored session token. On
    /// success the returned token replaces the old one but keeps the current Remember choice, and
    /// the started game is passed to WatchGameAsync.
    /// </summary>
    private async Task LaunchGameAsync()
    {
        SetButton(ButtonAction.None);
        SetStatus(T.Launching.ToString(), " ", true);

        try
        {
            var auth = await GameServerClient.LauncherAuthAsync(new LauncherAuthRequest
            {
                SessionToken = LauncherSession.Token,
                RequestLaunchTicket = true,
            }, cts.Token);

            if (!auth.Success)
            {
                // During maintenance the bar stays full and Play stays enabled, but the server is
                // marked as in maintenance and the unavailable notice flashes instead of
                // launching.
                if (IsMaintenance(auth))
                {
                    SetFill(1);
                    SetButton(ButtonAction.Play);
                    readySince = DateTime.UtcNow;
                    serverStatus.Maintenance = true;
                    RefreshReadyCard();
                    FlashUnavailable();
                    return;
                }

                // A rejected session is dropped and the whole flow is rerun with a new token
                // source, carrying the server's message; RunAsync is started without being
                // awaited.
                if (IsLoginRejection(auth))
                {
                    LauncherSession.Forget();
                    sessionCheckedThisRun = false;
                    gameMessage = auth.ErrorMessage;
                    cts = new CancellationTokenSource();
                    RunAsync();
                    return;
                }

                SetStatus(T.CannotLaunch.ToString(), DisplayServerMessage(auth.ErrorMessage), false);
                SetFill(1);
                SetButton(ButtonAction.Play);
                return;
            }

            LauncherSession.Set(auth.SessionToken, auth.Nickname, LauncherSession.Remember);
            ShowAccount();
            WatchGameAsync(updater.LaunchGame(auth.LaunchTicket));
        }
        catch (GameServerClient.UnreachableException ex)
        {
            SetStatus(T.CannotConnect.ToString(), ex.Message, false);
            SetFill(1);
            SetButton(ButtonAction.Play);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            SetStatus(T.CannotLaunch.ToString(), Shorten(ex.Message), false);
            // Unexpected errors offer Retry instead of Play.
            SetButton(ButtonAction.Retry);
        }
    }

    private async void SubmitRegistration()
    {
        // Returns while a login is busy, before a faction is chosen, or when there is no pending
        // login to complete.
        if (loginBusy || chosenFaction is null || loginDone is null)
            return;

        var discord = pendingDiscord;
        LauncherAuthRequest request;
        // Without a pending Discord sign-in, the nickname and password boxes supply the
        // credentials; otherwise the Discord ticket and verifier take the password's place. Names
        // are trimmed but passwords are not.
        if (discord is null)
        {
            request = new LauncherAuthRequest
            {
                Username = (NickBox.Text ?? string.Empty).Trim(),
                Password = PasswordBox.Text ?? string.Empty,
                IsRegister = true,
                Faction = chosenFaction,
            };
        }
        else
        {
            request = new LauncherAuthRequest
            {
                Username = (DiscordNickBox.Text ?? string.Empty).Trim(),
                IsRegister = true,
                Faction = chosenFaction,
                DiscordTicket = discord.Ticket,
                DiscordVerifier = discord.Verifier,
            };
        }

        SetRegisterBusy(true);
        RegisterStatusText.Foreground = Brush.Parse("#61EB73");
        RegisterStatusText.Text = T.CreatingAccount.ToString();

        try
        {
            var result = await GameServerClient.LauncherAuthAsync(request, cts.Token);
            if (result.Success)
            {
                // Discord sign-ups are always remembered; password sign-ups are remembered only
                // when the checkbox is ticked.
                LauncherSession.Set(result.SessionToken, result.Nickname,
                    RememberCheck.IsChecked == true || discord is not null);
                PasswordBox.Text = string.Empty;
                CloseRegisterPanel(null);
                loginDone?.TrySetResult();
                return;
            }

            SetRegisterBusy(false);
            // A Discord failure whose message lacks this substring keeps the panel open for
            // another try. Password failures, and messages that contain it, close the panel with
            // the message and re-enable login.
            var expired = result.ErrorMessage.Contains("vypršel", StringComparison.Ordinal);
            if (discord is not null && !expired)
            {
                RegisterStatusText.Foreground = Brush.Parse("#FF8A8A");
                RegisterStatusText.Text = DisplayServerMessage(result.ErrorMessage);
                return;
            }

            CloseRegisterPanel(result.ErrorMessage);
            SetLoginBusy(false);
        }
        catch (GameServerClient.UnreachableException ex)
        {
            SetRegisterBusy(false);
            RegisterStatusText.Foreground = Brush.Parse("#FF8A8A");
            RegisterStatusText.Text = ex.Message + T.CheckInternet.ToString();
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // Any other failure leaves the panel usable again instead of escaping this handler.
            SetRegisterBusy(false);
            RegisterStatusText.Foreground = Brush.Parse("#FF8A8A");
            RegisterStatusText.Text = ex.Message;
        }
    }
}
