using System.Diagnostics;
using System.IO.Compression;

namespace AldeNia.Launcher;

/// <summary>
/// Zarządza stałym bundlem .app w ~/Applications. Aplikacja nigdy nie uruchamia
/// się stąd — za każdym startem jest to świeżo zbudowany, podpisany bundle, żeby
/// zarówno GateKeeper jak i TCC (NSSpeechRecognitionUsageDescription) działały bez
/// kwarantanny i bez dialogów, których nie da się wymusić z launcha.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("macos")]
internal static class MacBundle
{
    public const string BundleName = "AldeNia.app";
    public const string ExecutableName = "MiteRia";

    /// <summary>Lokalizacja, którą zarządza aplikacja — zainstalowany, świeżo podpisany bundle.</summary>
    public static string InstalledBundle => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Applications", BundleName);

    private static string WorkDir => Path.Combine(LauncherPaths.DataRoot, "launcher-update");

    /// <summary>Bundle, z którego uruchomiono aplikację — wyprowadzony ze ścieżki wykonania.</summary>
    public static string? CurrentBundle
    {
        get
        {
            var exe = Environment.ProcessPath;
            const string marker = ".app/Contents/MacOS/";
            var i = exe?.IndexOf(marker, StringComparison.Ordinal) ?? -1;
            // The cut keeps ".app" and drops the rest, so "/U/AldeNia.app/Contents/MacOS/MiteRia"
            // gives "/U/AldeNia.app". The result is null when the process is not running from
            // inside a bundle.
            return i >= 0 ? exe![..(i + 4)] : null;
        }
    }

    public static string ExecutableIn(string bundle) => Path.Combine(bundle, "Contents", "MacOS", ExecutableName);

    /// <summary>Wyjmuje bundle z zipa i wymienia nim zainstalowany, odcinając kwarantannę.</summary>
    public static void Install(string zip, string target)
    {
        var staging = Path.Combine(WorkDir, "staging");
        var replaced = Path.Combine(WorkDir, "old.app");
        // Leftovers from an earlier run must go first: extraction and the move to old.app both
        // fail if their destination already exists.
        DeleteDir(staging);
        DeleteDir(replaced);

        Directory.CreateDirectory(staging);
        ZipFile.ExtractToDirectory(zip, staging);
        // The archive must hold exactly one top-level bundle. A missing one raises
        // InvalidDataException, and more than one makes SingleOrDefault throw.
        var bundle = Directory.GetDirectories(staging, "*.app").SingleOrDefault()
                     ?? throw new InvalidDataException(T.MacAppMissing.ToString());

        // ZipFile nie przenosi bitów wykonania w uprawnieniach Uniksa.
        foreach (var file in Directory.GetFiles(Path.Combine(bundle, "Contents", "MacOS")))
            File.SetUnixFileMode(file, File.GetUnixFileMode(file) | UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);

        // Ten sam wolumen co ~/Applications: Move to wtedy tylko zmiana nazwy, więc
        // zastąpienie nie zostawia w ogóle niekompletnego bundle.
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        var hadOld = Directory.Exists(target);
        if (hadOld)
            Directory.Move(target, replaced);
        try
        {
            Directory.Move(bundle, target);
        }
        catch
        {
            // Restore the old bundle only if the failed move left the target empty, then rethrow
            // so the caller still sees the failure.
            if (hadOld && !Directory.Exists(target)) Directory.Move(replaced, target);
            throw;
        }

        // old.app is kept here and only removed later by Cleanup.
        DeleteDir(staging);
        TryDelete(zip);
    }

    // /usr/bin/open jest wymaganą ścieżką startu, ponieważ świeżo podmieniony bundle
    // ma zepsutą pieczęć — TCC odrzuca go po cichu, a launcher nie ma nic do
    // powiedzenia w sprawie tego odrzucenia. Bundle spawnuje open, więc w bundlu nie
    // ma żadnego dziecięcego procesu z uprawnieniami do audio, którego proces by
    // uśmiercił. Argumenty podajemy jako listę, nie stringiem.
    public static void Open(string bundle, IEnumerable<string> args)
    {
        var psi = new ProcessStartInfo("/usr/bin/open") { UseShellExecute = false };
        // -n starts a new instance even if the app is already running.
        psi.ArgumentList.Add("-n");
        psi.ArgumentList.Add(bundle);

        var bundleArgs = args.ToArray();
        if (bundleArgs.Length > 0)
        {
            // open passes everything after --args to the app, so it is added only when there is
            // something to pass.
            psi.ArgumentList.Add("--args");
            foreach (var arg in bundleArgs) psi.ArgumentList.Add(arg);
        }

        // The open process is not awaited; only its handle is released.
        Process.Start(psi)?.Dispose();
    }

    /// <summary>Zip z update.json. Wspólne dla trybu konsolowego i Aplikacji.</summary>
    public static string DownloadZipPath => Path.Combine(WorkDir, "launcher.zip");

    public static void PrepareWorkDir() => Directory.CreateDirectory(WorkDir);

    /// <summary>Usuwa pozostałości po poprzedniej wymianie: stary bundle i katalog staging.</summary>
    public static void Cleanup()
    {
        DeleteDir(Path.Combine(WorkDir, "old.app"));
        DeleteDir(Path.Combine(WorkDir, "staging"));
    }

    private static void DeleteDir(string dir)
    {
        // Best effort: a failed delete is ignored, and the next Install or Cleanup tries again.
        try { if (Directory.Exists(dir)) Directory.Delete(dir, recursive: true); } catch { }
    }

    private static void TryDelete(string file)
    {
        try { File.Delete(file); } catch { }
    }
}
