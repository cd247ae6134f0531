using System.Diagnostics;
using System.IO;
using System.Runtime.Versioning;
using System.Text.Json;
using Microsoft.Win32;
using Avalonia.Platform;

namespace AldeNia.Launcher;

/// <summary>
/// Gère l'installation du launcher : installé en dossier utilisateur, raccourcis, désinstallation.
/// Sous Windows, tout est dans %LOCALAPPDATA%\Programs\AldeNia, sans droits admin.
/// </summary>
internal static class Installer
{
    /// <summary>Version des conditions, à incrémenter à chaque mise à jour.</summary>
    public const string TermsVersion = "2026-11-17.1";

    private const string AppName = "AldeNia";
    private const string Publisher = "DORDARO GAMES";
    private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\AldeNia";

    /// <summary>Nom du sous-dossier où mettre le jeu.</summary>
    public const string GameFolderName = "AldeNia";

    /// <summary>Installation en dossier utilisateur, pas besoin de droits admin.</summary>
    public static string InstallDir => OperatingSystem.IsWindows()
        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                       "Programs", AppName)
        : OperatingSystem.IsMacOS()
            ? Path.Combine(MacBundle.InstalledBundle, "Contents", "MacOS")
            : Path.Combine(DataRoot, "Launcher");

    public static string InstalledExe => Path.Combine(InstallDir, OperatingSystem.IsWindows() ? "AldeNia.exe"
                                                                : OperatingSystem.IsMacOS() ? "AldeNiaLauncher" : "AldeNia");

    /// <summary>
    /// macOS : si le bundle installé existe et que les conditions en cours sont acceptées, on lui
    /// repasse la main avec les mêmes arguments.
    /// </summary>
    public static bool TryHandOverToInstalled(IEnumerable<string> args)
    {
        // Hands over only on macOS with current terms accepted. Otherwise this process keeps
        // running so it can show the terms itself.
        if (!OperatingSystem.IsMacOS() || !File.Exists(InstalledExe) || !HasAcceptedCurrentTerms())
            return false;
        // If opening fails, false lets the caller carry on in this process.
        try { MacBundle.Open(MacBundle.InstalledBundle, args); return true; }
        catch { return false; }
    }

    private static string DataRoot => LauncherPaths.DataRoot;

    /// <summary>
    /// Dossier du jeu pour le dossier choisi : on y ajoute le sous-dossier du jeu, sauf s'il le désigne
    /// déjà ou s'il est le dossier par défaut.
    /// </summary>
    public static string GameDirFor(string picked)
    {
        // Trailing separators are removed so GetFileName returns the last segment. For example,
        // "D:\Games\AldeNia\" stays "D:\Games\AldeNia", while "D:\Games" becomes
        // "D:\Games\AldeNia".
        string d = picked.Trim().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        string name = Path.GetFileName(d);
        // Folder names match case-insensitively. The default-dir check compares full paths
        // ordinally off Windows, where file systems are usually case-sensitive.
        return name.Equals(GameFolderName, StringComparison.OrdinalIgnoreCase)
            || string.Equals(Path.GetFullPath(d), Path.GetFullPath(LauncherPaths.DefaultGameDir),
                             OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)
                ? d
                : Path.Combine(d, GameFolderName);
    }

    /// <summary>Null si le dossier est valide, sinon le message à afficher.</summary>
    public static string? ValidateGameDir(string dir)
    {
        if (string.IsNullOrWhiteSpace(dir) || !Path.IsPathRooted(dir)) return T.EnterFullPath.ToString();
        // Creates the folder, then writes and deletes a probe file. Any exception becomes
        // FolderNotWritable, and the created folder is kept.
        try { Directory.CreateDirectory(dir); string test = Path.Combine(dir, ".write_test"); File.WriteAllText(test, "ok"); File.Delete(test); return null; }
        catch { return T.FolderNotWritable.ToString(); }
    }

    /// <summary>Fichier où est notée la version des conditions acceptées.</summary>
    private static string TermsAcceptancePath => Path.Combine(DataRoot, "terms_accepted.json");

    public static bool IsRunningInstalled
    {
        get { string? cur = Environment.ProcessPath; return cur != null && string.Equals(
            Path.GetFullPath(cur), Path.GetFullPath(InstalledExe),
            OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal); }
    }

    /// <summary>CGU dans la langue du launcher.</summary>
    public static string LoadTermsText() => AldeNia.Shared.Legal.LegalTexts.ToPlainText(LauncherLanguage.Current);

    /// <summary>
    /// Returns an empty string when the current terms have not been accepted.
    /// </summary>
    public static string AcceptedTermsVersion() => HasAcceptedCurrentTerms()
        ? TermsVersion
        : string.Empty;

    public static bool HasAcceptedCurrentTerms()
    {
        try
        {
            // A missing file, bad JSON, a missing "version" property or a non-string value all
            // throw and count as not accepted. Any stored version other than TermsVersion also
            // fails, so bumping the constant asks again.
            using var doc = JsonDocument.Parse(File.ReadAllText(TermsAcceptancePath));
            return doc.RootElement.GetProperty("version").GetString() == TermsVersion;
        }
        catch { return false; }
    }

    public static void RecordTermsAccepted()
    {
        Directory.CreateDirectory(DataRoot);
        File.WriteAllText(TermsAcceptancePath,
            JsonSerializer.Serialize(new { version = TermsVersion,
                at = DateTime.UtcNow.ToString("O"), launcher = LauncherSelfUpdater.CurrentVersion.ToString(3) }));
    }

    // --- Installation, désinstallation ---

    /// <summary>Copie le launcher : le télécharge vérifié si possible, sinon copie l'exe en cours.</summary>
    public static async Task InstallAsync(bool desktopShortcut, Action<double> progress, CancellationToken ct)
    {
        if (OperatingSystem.IsMacOS()) { await InstallMacAsync(desktopShortcut, progress, ct); return; }
        Directory.CreateDirectory(InstallDir);
        string target = InstalledExe;
        LauncherManifest? update = await LauncherSelfUpdater.CheckAsync(ct, anyVersion: false);
        // The download is tried only when a manifest came back. A null result or a failed verified
        // download falls through to copying the running executable.
        bool copied = update != null && await LauncherSelfUpdater.DownloadVerifiedAsync(update, target, progress, ct);
        if (!copied)
            File.Copy(Environment.ProcessPath!, target, overwrite: true);
        // Reported even after the fallback copy, so progress always reaches full.
        progress(1);

        // Downloaded or copied files may lack the execute bit. This sets owner rwx and
        // group/others rx.
        if (!OperatingSystem.IsWindows())
            File.SetUnixFileMode(target,
                UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute |
                UnixFileMode.GroupRead | UnixFileMode.GroupExecute |
                UnixFileMode.OtherRead | UnixFileMode.OtherExecute);

        if (OperatingSystem.IsWindows())
        {
            string startMenu = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
            CreateWindowsShortcut(Path.Combine(startMenu, "AldeNia.lnk"), target);
            if (desktopShortcut)
            {
                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                CreateWindowsShortcut(Path.Combine(desktop, "AldeNia.lnk"), target);
            }
            RegisterUninstallEntry(target);
        }
        else
        {
            CreateLinuxDesktopEntries(target, desktopShortcut);
        }

        // "--restarted" makes the installed copy wait for this one's mutex instead of handing its
        // arguments back to it over the pipe.
        Process.Start(new ProcessStartInfo(target) { UseShellExecute = false, WorkingDirectory = InstallDir, ArgumentList = { "--restarted" } });
    }

    /// <summary>
    /// macOS : télécharge l'archive vérifiée du bundle, l'installe, crée éventuellement un lien sur le
    /// bureau, puis ouvre le bundle installé.
    /// </summary>
    [SupportedOSPlatform("macos")]
    private static async Task InstallMacAsync(bool desktopShortcut, Action<double> progress, CancellationToken ct)
    {
        // Unlike the other platforms, there is no fallback copy here, so a missing manifest aborts
        // the install.
        var update = (await LauncherSelfUpdater.CheckAsync(ct, anyVersion: true))
            ?? throw new InvalidOperationException(T.LauncherDownloadFailed.ToString());
        MacBundle.PrepareWorkDir();
        if (!await LauncherSelfUpdater.DownloadVerifiedAsync(update, MacBundle.DownloadZipPath, progress, ct))
            throw new InvalidOperationException(T.LauncherCorrupt.ToString());
        progress(1);
        MacBundle.Install(MacBundle.DownloadZipPath, MacBundle.InstalledBundle);
        if (desktopShortcut)
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            string link = Path.Combine(desktop, "AldeNia");
            // CreateSymbolicLink fails if the path exists, so any old link is removed first. Both
            // steps are wrapped so a desktop link never aborts the install.
            TryDelete(() => File.Delete(link));
            TryDelete(() => File.CreateSymbolicLink(link, MacBundle.InstalledBundle));
        }
        MacBundle.Open(MacBundle.InstalledBundle, []);

    }

    /// <summary>Signale l'installation au serveur ; toute erreur est ignorée.</summary>
    public static async Task ReportInstallAsync()
    {
        try
        {
            // The 4 s timeout keeps reporting from stalling. The response is discarded without
            // checking its status.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(4) };
            using var body = new StringContent(JsonSerializer.Serialize(new
            {
                os = LauncherPaths.Platform,
                version = LauncherSelfUpdater.CurrentVersion.ToString(3),
                terms = TermsVersion
            }), System.Text.Encoding.UTF8, "application/json");
            (await http.PostAsync(new Uri("https://telemetry.example/api/install"), body)).Dispose();
        }
        catch { }
    }

    /// <summary>Désinstalle le jeu et le launcher, puis supprime les raccourcis.</summary>
    public static void Uninstall()
    {
        // Le dossier du jeu n'est supprimé que s'il porte la marque du launcher.
        string game = LauncherPaths.GameDir;
        if (Directory.Exists(Path.Combine(game, ".launcher")))
            TryDelete(() => Directory.Delete(game, true));
        // On Linux, InstallDir sits under DataRoot, so this also removes the installed launcher
        // there. It removes the terms acceptance file too, so a later run asks again.
        TryDelete(() => Directory.Delete(DataRoot, true));

        if (OperatingSystem.IsWindows())
        {
            TryDelete(() => File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "AldeNia.lnk")));
            TryDelete(() => File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "AldeNia.lnk")));
            TryDelete(UnregisterUninstallEntry);
            // Le launcher ne peut pas se supprimer lui-même pendant qu'il tourne, on délègue à une commande externe sur 30 s.
            string dir = InstallDir;
            // Retries up to 30 times: each pass waits about one second through two local pings,
            // then tries rmdir, and stops once the folder is gone. This gives the running launcher
            // about 30 s to exit and release its executable.
            Process.Start(new ProcessStartInfo("cmd.exe",
                $"/c for /l %i in (1,1,30) do (ping 127.0.0.1 -n 2 > nul & rmdir /s /q \"{dir}\" 2> nul & if not exist \"{dir}\" exit)")
            { CreateNoWindow = true, UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden });
        }
        else if (OperatingSystem.IsMacOS())
        {
            TryDelete(() => File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "AldeNia")));
            string bundle = MacBundle.InstalledBundle;
            TryDelete(() => Directory.Delete(bundle, recursive: true));
        }
        else
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            TryDelete(() => File.Delete(Path.Combine(home, ".local", "share", "applications", "aldenia.desktop")));
            // Removed even if no desktop shortcut was created. A missing file is ignored.
            TryDelete(() => File.Delete(Path.Combine(LinuxDesktopDir(), "aldenia.desktop")));
        }
    }

    [SupportedOSPlatform("windows")]
    private static void CreateWindowsShortcut(string lnkPath, string target)
    {
        try
        {
            // API de scripting Windows historique, passée par dynamique pour ne pas dépendre d'une bibliothèque COM.
            Type? t = Type.GetTypeFromProgID("WScript.Shell");
            // A null ProgID means WScript.Shell is not registered. Throwing routes to the
            // PowerShell fallback.
            if (t == null) throw new InvalidOperationException("WScript.Shell");
            dynamic sh = Activator.CreateInstance(t)!;
            dynamic link = sh.CreateShortcut(lnkPath);
            link.TargetPath = target;
            link.WorkingDirectory = Path.GetDirectoryName(target);
            // ",0" selects the first icon resource in the executable.
            link.IconLocation = target + ",0";
            link.Description = AppName;
            link.Save();
        }
        catch
        {
            // Filet de sécurité, le COM peut être indisponible sur des postes restreints.
            string ps = $"$s=(New-Object -ComObject WScript.Shell).CreateShortcut('{lnkPath.Replace("'", "''")}');" +
                        $"$s.TargetPath='{target.Replace("'", "''")}';$s.WorkingDirectory='{Path.GetDirectoryName(target)!.Replace("'", "''")}';$s.Save()";
            var p = new ProcessStartInfo("powershell.exe", "-NoProfile -NonInteractive -Command \"" + ps + "\"")
            { CreateNoWindow = true, UseShellExecute = false };
            using var proc = Process.Start(p);
            // Waits up to 15 s. A failing or slow PowerShell goes unnoticed.
            proc?.WaitForExit(15000);
        }
    }

    /// <summary>Entrée dans Ajouter/Supprimer des programmes.</summary>
    [SupportedOSPlatform("windows")]
    private static void RegisterUninstallEntry(string exe)
    {
        // Uses HKCU so the entry needs no admin rights.
        using var key = Registry.CurrentUser.CreateSubKey(UninstallKey)!;
        key.SetValue("DisplayName", AppName);
        key.SetValue("DisplayIcon", exe + ",0");
        key.SetValue("DisplayVersion", LauncherSelfUpdater.CurrentVersion.ToString(3));
        key.SetValue("Publisher", Publisher);
        key.SetValue("InstallLocation", InstallDir);
        // The path is quoted because the executable name contains a space.
        key.SetValue("UninstallString", $"\"{exe}\" --uninstall");
        key.SetValue("URLInfoAbout", "https://community.example/");
        key.SetValue("NoModify", 1, RegistryValueKind.DWord);
        key.SetValue("NoRepair", 1, RegistryValueKind.DWord);
        // EstimatedSize is in KB: 450 * 1024 = 460800 KB, about 450 MB.
        key.SetValue("EstimatedSize", 450 * 1024, RegistryValueKind.DWord);
    }

    [SupportedOSPlatform("windows")]
    private static void UnregisterUninstallEntry() => Registry.CurrentUser.DeleteSubKeyTree(UninstallKey, throwOnMissingSubKey: false);

    /// <summary>Entrées .desktop pour Linux.</summary>
    [UnsupportedOSPlatform("windows")]
    private static void CreateLinuxDesktopEntries(string exe, bool desktopShortcut)
    {
        // Icône extraite pour le .desktop, qui a besoin d'un fichier.
        string iconPath = Path.Combine(InstallDir, "icon.png");
        using (var s = AssetLoader.Open(new Uri("avares://AldeNiaLauncher/Assets/icon.png")))
        using (var f = File.Create(iconPath))
            s.CopyTo(f);

        // Exec is quoted because the installed path contains spaces.
        string content =
            "[Desktop Entry]\nType=Application\nName=AldeNia\nComment=AldeNia\n" +
            $"Exec=\"{exe}\"\nIcon={iconPath}\nTerminal=false\nCategories=Game;\n";
        // Entrée du menu des applications (XDG).
        string appsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "applications");
        Directory.CreateDirectory(appsDir);
        WriteExecutable(Path.Combine(appsDir, "aldenia.desktop"), content);
        // The desktop folder is never created. Without it, only the menu entry exists.
        if (desktopShortcut && Directory.Exists(LinuxDesktopDir()))
        {
            string p = Path.Combine(LinuxDesktopDir(), "aldenia.desktop");
            WriteExecutable(p, content);
            // Marqué fiable pour le gestionnaire de fichiers, sur GNOME un .desktop non fiable n'est pas cliquable sur le bureau.
            try
            {
                // The argument list passes p without manual quoting.
                var gio = new ProcessStartInfo("gio", new[] { "set", p, "metadata::trusted", "true" })
                { UseShellExecute = false };
                // If gio is missing, the exception is ignored, and the entry still works from the
                // menu.
                Process.Start(gio)?.WaitForExit(5000);
            }
            catch { }
        }
    }

    // Dossier Bureau XDG, repli sur ~/Desktop sinon.
    private static string LinuxDesktopDir()
    {
        string d = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        // GetFolderPath returns an empty string when no desktop folder is defined.
        return !string.IsNullOrEmpty(d) ? d : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Desktop");
    }

    [UnsupportedOSPlatform("windows")]
    private static void WriteExecutable(string path, string content)
    {
        File.WriteAllText(path, content);
        // Owner rwx, others read. Some desktops refuse to launch a .desktop file lacking the
        // execute bit.
        File.SetUnixFileMode(path,
            UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute |
            UnixFileMode.GroupRead | UnixFileMode.OtherRead);
    }

    private static void TryDelete(Action delete) { try { delete(); } catch { } }
}
