/*
 * The launcher's main window. The constructor wires window dragging, the title-bar and link
 * buttons, and the setup checkboxes. It then starts login, language, live counters, an IPC
 * listener for forwarded arguments, music, a heartbeat and a 50 ms UI timer that drives Tick. When
 * the window opens, OnOpened takes one of four paths: an uninstall prompt with news, a hand-over
 * to an installed copy or install setup, a terms-only setup screen, or the normal RunAsync flow.
 * In setup, the install button is enabled only while both consent boxes are checked.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using AldeNia.Launcher;
using AldeNia.Shared.Legal;

namespace AldeNia.Launcher;

public partial class MainWindow : Window
{
    private const double ProgressWidth = 338;
    private const double IndeterminateSegment = 120;

    private readonly string[] args;
    private readonly GameUpdater updater = new();
    private readonly LauncherMusic music = new();
    private readonly DateTime openedAt = DateTime.UtcNow;
    private readonly DispatcherTimer uiTimer;
    private CancellationTokenSource cts = new();
    private bool gameRunning;
    private ButtonAction action;
    private bool indeterminate = true;
    private double speed;
    private long lastBytes;
    private DateTime lastSample = DateTime.UtcNow;
    private bool setupInstallMode;
    private bool closedByPlayer;
    private bool? gameRunningAtStart;

    private bool newsRequested;
    private NewsItem lastNewsItem;
    private string shownNewsKey;

    private int gameWatch;

    private const int ManualLoginClicks = 5;
    private bool manualLoginUnlocked;
    private int versionClicks;
    private DateTime versionClickStart;

    private readonly LiveCounter registeredCounter = new();
    private readonly LiveCounter onlineCounter = new();
    private DispatcherTimer liveTimer;
    private bool liveCheckRunning;
    private bool updateAfterGame;
    private DateTime? readySince;
    private bool retryWhenServerOnline;
    private bool showingBan;
    private string liveSelfUpdateFailed;

    private const string TokenExpiredText = "Přihlášení vypršelo, přihlas se prosím znovu.";
    private const string MaintenanceText = "Server je právě v údržbě, přihlášení není možné.";

    private GameServerClient.ServerStatus serverStatus;
    private string readyDetail;
    private (string Status, string Detail)? readyLine;

    private TaskCompletionSource loginDone;
    private bool registerTab;
    private bool loginBusy;
    private string chosenFaction;
    private DiscordLogin.Result pendingDiscord;

    private string gameMessage;
    private bool startedByGame;
    private bool autoPlayAfterUpdate;

    private DispatcherTimer serverProbeTimer;
    private bool serverProbeRunning;

    private bool europeOneMessageShowing;
    private bool sessionCheckedThisRun;
    private string pendingDetail;

    private CancellationTokenSource discordWait;

    private int unavailableFlash;

    private const double CounterRollSeconds = 0.8;
    private const double CounterFlashSeconds = 1.2;

    /// <summary>
    /// Passing an empty array rather than null keeps the args.Contains checks in OnOpened valid for
    /// this constructor.
    /// </summary>
    public MainWindow() : this(Array.Empty<string>())
    {
    }

    public MainWindow(string[] args)
    {
        this.args = args;
        InitializeComponent();

        TitleBar.PointerPressed += (_, e) =>
        {
            // Only a left-button press starts a drag, so other buttons on the title bar do not
            // move the window.
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
                BeginMoveDrag(e);
        };
        MinimizeButton.Click += (_, _) => WindowState = WindowState.Minimized;
        CloseButton.Click += (_, _) =>
        {
            // The flag is set before Close, so it already holds when closing begins.
            closedByPlayer = true;
            Close();
        };
        ActionButton.Click += OnActionClicked;
        DiscordLinkButton.Click += (_, _) => OpenDiscordUrl("https://discord.com/invite/example");
        DevlogLinkButton.Click += (_, _) => OpenDiscordUrl("https://discord.com/channels/100000000000000001/100000000000000002");
        InstallButton.Click += OnInstallClicked;
        BrowseGameDirButton.Click += OnBrowseGameDirClicked;
        // Toggling either consent box re-evaluates whether the install button is enabled.
        AcceptEulaCheck.IsCheckedChanged += (_, _) => RefreshInstallButton();
        AcceptPrivacyCheck.IsCheckedChanged += (_, _) => RefreshInstallButton();

        // The handler posts to the UI dispatcher, so gameRunning is written on the UI thread
        // whatever thread raised the event.
        updater.GameRunningChanged += running =>
            Dispatcher.UIThread.Post(() => gameRunning = running);

        LauncherVersionText.Text = "Launcher v" + LauncherSelfUpdater.CurrentVersion.ToString(3) + "  ·  DORDARO GAMES";
        RefreshGameVersionText(null);
        InitLogin();
        InitLanguage();
        InitLive();
        // Arguments forwarded by another launcher instance are moved to the UI thread before
        // HandleForwardedArgs runs.
        LauncherIpc.StartServer(forwarded =>
            Dispatcher.UIThread.Post(() => HandleForwardedArgs(forwarded)));
        InitMusic();
        LauncherHeartbeat.Start();

        // Background priority with a 50 ms interval gives about twenty Tick calls per second.
        uiTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(50), DispatcherPriority.Background, (_, _) => Tick());
        uiTimer.Start();
    }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);

        // The uninstall argument is checked first, so it wins over the install and terms checks
        // below; news still loads behind the prompt.
        if (args.Contains("--uninstall"))
        {
            ShowUninstallPrompt();
            newsRequested = true;
            LoadNewsAsync();
            return;
        }

        // Outside the installed location, and without --portable, this copy first tries to pass
        // its arguments to an installed launcher. If that succeeds, this window closes; otherwise
        // full install setup is shown.
        if (!Installer.IsRunningInstalled && !args.Contains("--portable"))
        {
            if (Installer.TryHandOverToInstalled(args))
            {
                Close();
                return;
            }
            ShowSetup(true);
            return;
        }

        // An installed launcher whose stored consent is not for the current terms gets setup
        // without the folder and shortcut options.
        if (!Installer.HasAcceptedCurrentTerms())
        {
            ShowSetup(false);
            return;
        }

        RunAsync();
    }

    private void ShowSetup(bool installMode)
    {
        // The mode is kept in a field so a later click can tell an install from a plain terms
        // acceptance.
        setupInstallMode = installMode;
        MainPanel.IsVisible = false;
        HeroImage.IsVisible = false;
        GameVersionText.IsVisible = false;
        SetupPanel.IsVisible = true;
        TermsText.Text = Installer.LoadTermsText();
        DesktopShortcutCheck.IsVisible = installMode;
        GameDirRow.IsVisible = installMode;
        GameDirBox.Text = LauncherPaths.GameDir;
        InstallButton.Content = installMode ? T.Install.ToString() : T.Continue.ToString();
        // Install mode asks for a folder. Otherwise the terms-changed text is followed by a change
        // summary in the current language.
        SetupStatusText.Text = installMode
            ? T.ChooseInstallDir.ToString()
            : T.TermsChanged + LegalTexts.ChangeSummaryFor(LauncherLanguage.Current);
        // The button starts disabled unless both boxes are already checked.
        RefreshInstallButton();
    }

    private async void OnBrowseGameDirClicked(object sender, RoutedEventArgs e)
    {
        // As an async void handler, any picker failure is caught here and shown as status text
        // instead of escaping.
        try
        {
            var storage = StorageProvider;
            var options = new FolderPickerOpenOptions
            {
                Title = T.InstallFolderTitle.ToString(),
                AllowMultiple = false,
            };
            var folders = await storage.OpenFolderPickerAsync(options);
            // A cancelled picker returns no folders and leaves the box unchanged. So does a folder
            // with no local path, because TryGetLocalPath then gives null or empty text.
            if (folders.Count > 0)
            {
                string path = folders[0].TryGetLocalPath();
                if (!string.IsNullOrEmpty(path))
                    GameDirBox.Text = Installer.GameDirFor(path);
            }
        }
        catch (Exception)
        {
            SetupStatusText.Text = T.FolderPickerFailed.ToString();
        }
    }

    private void RefreshInstallButton()
    {
        // IsChecked is a nullable bool, so comparing with true treats an unset (null) state as
        // unchecked.
        InstallButton.IsEnabled = AcceptEulaCheck.IsChecked == true && AcceptPrivacyCheck.IsChecked == true;
    }
}
