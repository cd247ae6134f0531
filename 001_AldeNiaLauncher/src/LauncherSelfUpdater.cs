/*
 * Checks a remote JSON manifest for a newer launcher build, downloads the file it names, verifies
 * its SHA-256 hash, swaps it in for the running program and relaunches it with "--restarted"
 * before exiting the current process. The intended order is CheckAsync to get a manifest, then
 * ApplyAsync with it, and on the next start CleanupPreviousUpdate to remove what the swap left
 * behind. On macOS every step is handed to MacBundle instead of replacing the executable file. All
 * downloads share one static HttpClient.
 */
namespace AldeNia.Launcher;

using System.Diagnostics;
using System.Reflection;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using AldeNia.Shared;

internal static class LauncherSelfUpdater
{
    /// <summary>
    /// The 10-minute timeout bounds large file downloads; CheckAsync adds its own 10-second limit
    /// for the manifest.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromMinutes(10) };

    /// <summary>
    /// With no assembly version this falls back to 0.0.0, so any parseable remote version counts as
    /// newer.
    /// </summary>
    public static Version CurrentVersion
        => Assembly.GetExecutingAssembly().GetName().Version ?? new Version(0, 0, 0);

    private static string? ExePath => Environment.ProcessPath;

    public static void CleanupPreviousUpdate()
    {
        if (OperatingSystem.IsMacOS())
        {
            MacBundle.Cleanup();
            return;
        }
        var path = ExePath;
        if (path is null)
            return;
        try
        {
            // On Windows, ".old" is the previous executable that ApplyAsync moved aside; any
            // failure, such as the file still being in use, is swallowed so startup continues.
            File.Delete(path + ".old");
            File.Delete(path + ".new");
        }
        catch (Exception) { }
    }

    public static async Task<LauncherManifest?> CheckAsync(System.Threading.CancellationToken ct,
                                                            bool anyVersion = false)
    {
        // Cancelled either by the caller or after 10 seconds; the catch filter turns the timeout
        // and other errors into a null result, while caller cancellation propagates.
        using var timeout = System.Threading.CancellationTokenSource.CreateLinkedTokenSource(ct);
        timeout.CancelAfter(TimeSpan.FromSeconds(10));
        try
        {
            var url = LauncherPaths.LauncherUrl + LauncherPaths.LauncherChannel + ".json";
            var manifest = await SignedDownload.GetVerifiedJsonAsync<LauncherManifest>(
                Http, url, timeout.Token);
            // Example: current 1.2.0 and remote "1.3" returns the manifest, remote "1.2.0" returns
            // null unless anyVersion is set. File names with path separators are rejected because
            // File is appended directly to LauncherUrl.
            if (manifest is not null && Version.TryParse(manifest.Version, out var remote) &&
                (anyVersion || remote > CurrentVersion) &&
                !manifest.File.Contains('/') && !manifest.File.Contains('\\'))
                return manifest;
        }
        catch (Exception) when (!ct.IsCancellationRequested) { }
        return null;
    }

    private static bool KeepArg(string arg, bool keepLaunchArgs)
        => keepLaunchArgs || arg == "--portable";

    public static async Task<bool> ApplyAsync(LauncherManifest m, Action<double> progress,
                                              System.Threading.CancellationToken ct,
                                              bool keepLaunchArgs = true)
    {
        if (OperatingSystem.IsMacOS())
            return await ApplyMacAsync(m, progress, ct, keepLaunchArgs);

        var exe = ExePath;
        // When run through the dotnet host, ProcessPath is the host itself, which must not be
        // replaced.
        if (exe is null || Path.GetFileNameWithoutExtension(exe) == "dotnet")
            return false;
        var newPath = exe + ".new";
        var swapped = false;
        try
        {
            if (!await DownloadVerifiedAsync(m, newPath, progress, ct))
                return false;
            var psi = new ProcessStartInfo(exe)
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(exe)
            };
            // Skip(1) drops the program path; an existing "--restarted" is filtered so it appears
            // exactly once.
            foreach (var arg in Environment.GetCommandLineArgs().Skip(1))
            {
                if (arg != "--restarted" && KeepArg(arg, keepLaunchArgs))
                    psi.ArgumentList.Add(arg);
            }
            psi.ArgumentList.Add("--restarted");

            if (OperatingSystem.IsWindows())
            {
                // The running file is moved aside to ".old" rather than overwritten; that copy is
                // what the rollback below restores.
                File.Move(exe, exe + ".old", true);
                File.Move(newPath, exe);
            }
            else
            {
                // Sets mode 0755 so the replaced file stays executable.
                File.SetUnixFileMode(newPath, UnixFileMode.OtherExecute |
                    UnixFileMode.OtherRead | UnixFileMode.GroupExecute |
                    UnixFileMode.GroupRead | UnixFileMode.UserExecute |
                    UnixFileMode.UserWrite | UnixFileMode.UserRead);
                File.Move(newPath, exe, true);
            }
            // Marks that the executable on disk is now the new build, which selects the rollback
            // path.
            swapped = true;
            Process.Start(psi);
            Environment.Exit(0);
            return true;
        }
        catch (Exception) when (!ct.IsCancellationRequested)
        {
            try
            {
                // Example: if Process.Start throws after a Windows swap, the new build goes back
                // to ".new", ".old" becomes the executable again, and ".new" is deleted. If only
                // the first move succeeded, the executable is missing and ".old" is restored.
                if (swapped && OperatingSystem.IsWindows() && File.Exists(exe + ".old"))
                {
                    File.Move(exe, newPath, true);
                    File.Move(exe + ".old", exe);
                }
                else if (!File.Exists(exe) && File.Exists(exe + ".old"))
                    File.Move(exe + ".old", exe);
                File.Delete(newPath);
            }
            catch (Exception) { }
            return false;
        }
    }

    [SupportedOSPlatform("macos")]
    private static async Task<bool> ApplyMacAsync(LauncherManifest m, Action<double> progress,
                                                  System.Threading.CancellationToken ct,
                                                  bool keepLaunchArgs)
    {
        // Without a current bundle there is nothing to replace, so the update is declined.
        var bundle = MacBundle.CurrentBundle;
        if (bundle is null)
            return false;
        try
        {
            MacBundle.PrepareWorkDir();
            if (!await DownloadVerifiedAsync(m, MacBundle.DownloadZipPath, progress, ct))
                return false;
            // Same argument filtering as ApplyAsync, done with LINQ.
            var args = Environment.GetCommandLineArgs().Skip(1)
                .Where(a => a != "--restarted" && KeepArg(a, keepLaunchArgs))
                .Append("--restarted").ToArray();
            MacBundle.Install(MacBundle.DownloadZipPath, bundle);
            MacBundle.Open(bundle, args);
            Environment.Exit(0);
            return true;
        }
        catch (Exception) when (!ct.IsCancellationRequested) { return false; }
    }

    public static async Task<bool> DownloadVerifiedAsync(LauncherManifest m, string target,
                                                   Action<double> progress,
                                                   System.Threading.CancellationToken ct)
    {
        // Data goes to ".part" so the target only appears after the hash matches.
        var partial = target + ".part";
        try
        {
            using (var response = await Http.GetAsync(LauncherPaths.LauncherUrl + m.File,
                HttpCompletionOption.ResponseHeadersRead, ct))
            {
                response.EnsureSuccessStatusCode();
                await using (var network = await response.Content.ReadAsStreamAsync(ct))
                {
                    await using (var output = new FileStream(partial, FileMode.Create,
                        FileAccess.Write, FileShare.None))
                    {
                        var buffer = new byte[64 * 1024];
                        long total = 0;
                        int read;
                        while ((read = await network.ReadAsync(buffer, ct)) > 0)
                        {
                            await output.WriteAsync(buffer.AsMemory(0, read), ct);
                            total += read;
                            // Progress is clamped to 1.0 and stays 0 when Size is unknown; for
                            // example, Size 200000 after 65536 bytes reports 0.328.
                            progress(m.Size > 0 ? Math.Min(1.0, (double)total / m.Size) : 0);
                        }
                    }
                }
            }
            await using (var output = File.OpenRead(partial))
            {
                // The hash is computed by re-reading the closed file; the lowercase hex string is
                // compared exactly, so the manifest value must also be lowercase.
                var hash = Convert.ToHexStringLower(await SHA256.HashDataAsync(output, ct));
                if (hash != m.Sha256)
                {
                    File.Delete(partial);
                    return false;
                }
            }
            File.Move(partial, target, true);
            return true;
        }
        catch (Exception) when (!ct.IsCancellationRequested)
        {
            // Caller cancellation skips this handler and propagates.
            try { File.Delete(partial); }
            catch (Exception) { }
            return false;
        }
    }
}
