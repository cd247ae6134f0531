using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AldeNia.Launcher;

internal enum UpdatePhase { Idle, Checking, Verifying, Downloading, Installing, Ready }

/// <summary>
/// Downloads, verifies and installs the game build described by the signed manifest, and starts it.
/// </summary>
internal sealed class GameUpdater
{
    public UpdatePhase Phase { get; private set; } = UpdatePhase.Idle;
    public long TotalDownloadBytes { get; private set; }
    public long DownloadedBytes => Interlocked.Read(ref downloadedBytes);
    public int TotalVerifyFiles { get; private set; }
    public long VerifiedFiles => Interlocked.Read(ref verifiedFiles);
    public InstallState Local { get; } = InstallState.Load();
    public Manifest? Remote { get; private set; }

    /// <summary>True when a game build is actually on disk: the offline boot must never follow a
    /// deployment to a build that was never downloaded.</summary>
    public bool HasPlayableInstall
    {
        get
        {
            string? exe = Local.Exe;
            return exe is { Length: > 0 } &&
                   File.Exists(Path.Combine(LauncherPaths.GameDir, exe));
        }
    }

    // How long a connection may deliver nothing before the attempt fails and is retried; the
    // deadline is re-armed on every chunk, so healthy downloads are never cut off mid-stream.
    private static readonly TimeSpan StallTimeout = TimeSpan.FromSeconds(30);
    private const int ParallelDownloads = 4;
    private const int MaxFruitlessAttemptsPerFile = 4;
    /// How long a file waits for another process to release it before the update gives up, so one
    /// waiting update does not hang forever.
    private static readonly TimeSpan FileLockWait = TimeSpan.FromSeconds(60);

    private long downloadedBytes;
    private long verifiedFiles;

    /// Downloads that are blocked on a file lock, counted so the window can say the update is alive
    /// instead of looking frozen while it waits.
    private static int lockWaiters;

    /// True while a downloaded archive is being decompressed, counted for the same reason: that phase
    /// keeps a core busy for a while and moves no bytes, so the window has to say work is happening.
    private static int unpacking;

    public static bool WaitingForLockedFile => Volatile.Read(ref lockWaiters) > 0;

    public static bool Unpacking => Volatile.Read(ref unpacking) > 0;

    // The HttpClient's own Timeout caps a whole request, so it must be longer than the largest blob
    // can legitimately take; shorter stalls are the watchdog's job, not the HttpClient's.
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromMinutes(30) };

    public async Task<Manifest> FetchManifestAsync(CancellationToken ct)
    {
        Phase = UpdatePhase.Checking;
        using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
        timeout.CancelAfter(TimeSpan.FromSeconds(15));
        // Paths are checked before the manifest is kept, so Remote never holds one with a rejected
        // path.
        Manifest manifest = await SignedDownload.GetVerifiedJsonAsync<Manifest>(Http, LauncherPaths.ManifestUrl, timeout.Token);
        foreach (ManifestFile f in manifest.Files)
            ValidateRelativePath(f.Path);
        ValidateRelativePath(manifest.Exe);
        Remote = manifest;
        return manifest;
    }

    /// <summary>Display version the site currently requires of the launcher. Null when the check is
    /// unavailable, which must never block a player offline or during an outage.</summary>
    public async Task<string?> FetchRequiredVersionAsync(CancellationToken ct)
    {
        // Independent of the manifest's deadline.
        using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
        timeout.CancelAfter(TimeSpan.FromSeconds(10));
        // Any failure of the version check, including its own ten-second timeout, yields null;
        // only a cancellation requested by the caller propagates.
        try
        {
            RequiredVersionResponse? response = await Http.GetFromJsonAsync<RequiredVersionResponse>(
                LauncherPaths.RequiredVersionUrl + "?t=" + DateTime.UtcNow.Ticks, timeout.Token);
            string? version = response?.DisplayVersion;
            return string.IsNullOrWhiteSpace(version) ? null : version;
        }
        catch (Exception) when (!ct.IsCancellationRequested)
        {
            return null;
        }
    }

    /// <summary>Whether a newer deployment's manifest differs from what is installed, fetched while
    /// playing so the update can apply the moment the game closes instead of on the next start.</summary>
    public bool DiffersFromInstall(Manifest manifest) =>
        manifest.Version != Local.Version ||
        manifest.Exe != Local.Exe ||
        manifest.Files.Any(f => !Local.Files.TryGetValue(f.Path, out var local) || local.Hash != f.Hash);

    public async Task UpdateAsync(Manifest manifest, CancellationToken ct)
    {
        string gameDir = LauncherPaths.GameDir;
        Directory.CreateDirectory(gameDir);

        Phase = UpdatePhase.Verifying;
        TotalVerifyFiles = manifest.Files.Count;
        Interlocked.Exchange(ref verifiedFiles, 0);
        var needed = new List<ManifestFile>();
        await Task.Run(() =>
        {
            foreach (ManifestFile f in manifest.Files)
            {
                ct.ThrowIfCancellationRequested();
                if (!IsUpToDate(gameDir, f))
                    needed.Add(f);
                // Counted even for files that need downloading, so the count reaches
                // TotalVerifyFiles once the scan is done.
                Interlocked.Increment(ref verifiedFiles);
            }
        }, ct);

        // Identical blobs (common after cosmetic patches, duplicated assets) download once.
        List<ManifestFile> unique = needed
            .GroupBy(f => f.Hash).Select(g => g.First())
            .OrderByDescending(f => f.PackedSize)   // big blobs first
            .ToList();
        TotalDownloadBytes = unique.Sum(f => f.PackedSize);
        Interlocked.Exchange(ref downloadedBytes, 0);

        if (unique.Count > 0)
        {
            Phase = UpdatePhase.Downloading;
            Directory.CreateDirectory(LauncherPaths.StagingDir);
            await Parallel.ForEachAsync(unique,
                new ParallelOptions { MaxDegreeOfParallelism = ParallelDownloads, CancellationToken = ct },
                async (f, token) => await DownloadBlobWithRetryAsync(f, token));
        }

        Phase = UpdatePhase.Installing;
        // Waiting for the game is needed only when files will be written or deleted; an install
        // that only changes version data proceeds while it runs.
        bool rewritesFiles = needed.Count > 0 || Local.Files.Keys.Any(p => manifest.Files.All(f => f.Path != p));
        if (rewritesFiles)
            await WaitForGameToExitAsync(manifest, ct);
        await Task.Run(() => Apply(gameDir, manifest, needed), ct);
        Phase = UpdatePhase.Ready;
    }

    /// <summary>Blocks until neither build of the game is running. Copying over the executable while
    /// the game holds it open fails on Windows, so this is the last word before the files are
    /// rewritten. The old build counts too when the executable's path has changed.</summary>
    private async Task WaitForGameToExitAsync(Manifest manifest, CancellationToken ct)
    {
        bool reported = false;
        // The old executable is checked too when the new manifest moves the launch binary
        // elsewhere.
        while (IsGameRunning(manifest.Exe) ||
               (Local.Exe is { } previous && previous != manifest.Exe && IsGameRunning(previous)))
        {
            if (!reported)
            {
                GameRunningChanged?.Invoke(true);
                reported = true;
            }
            await Task.Delay(TimeSpan.FromSeconds(1), ct);
        }
        if (reported)
            GameRunningChanged?.Invoke(false);
    }

    private bool IsUpToDate(string gameDir, ManifestFile f)
    {
        var info = new FileInfo(Path.Combine(gameDir, f.Path));
        if (!info.Exists || info.Length != f.Size)
            return false;
        long ticks = info.LastWriteTimeUtc.Ticks;
        // Size and write time matching the cached record skip the SHA-256 pass; any change to
        // either forces a re-hash.
        if (Local.Files.TryGetValue(f.Path, out var cached) && cached.Size == info.Length && cached.MtimeTicks == ticks)
            return cached.Hash == f.Hash;   // unchanged since last verification; re-hash only on mismatch
        string hash = HashFile(info.FullName);
        // The freshly hashed state is cached even when it differs from the manifest, so the next
        // check can skip hashing if the file is unchanged.
        Local.Files[f.Path] = new InstalledFile { Size = info.Length, MtimeTicks = ticks, Hash = hash };
        return hash == f.Hash;
    }

    private async Task DownloadBlobWithRetryAsync(ManifestFile f, CancellationToken ct)
    {
        // Every failed attempt counts against the file unless it received fresh bytes without
        // running into a file lock or a checksum failure: a large blob continuing over the network
        // gets as many tries as the network has outages, while a hopeless file stops on its own.
        // A locked staged file that cannot be cleared pushes the next attempt onto "<hash>~N".
        int generation = 0;
        int fruitless = 0;
        while (true)
        {
            long counted = 0;     // bytes added to downloadedBytes by the attempt that just failed
            long received = 0;    // chunks read off the wire by that attempt
            try
            {
                await DownloadBlobAsync(f, generation,
                    bytes =>
                    {
                        counted += bytes;
                        Interlocked.Add(ref downloadedBytes, bytes);
                    },
                    () => received++, ct);
                break;
            }
            catch (Exception ex) when (!ct.IsCancellationRequested)
            {
                // The failed attempt's bytes are taken back out of the shared counter, since the
                // next attempt re-reports whatever is on disk through onBytes(have).
                Interlocked.Add(ref downloadedBytes, -counted);
                bool locked = IsLocked(ex);
                // An attempt that moved fresh bytes resets the count to zero, so a blob making
                // progress is never abandoned; a lock, a checksum failure or an attempt that
                // received nothing adds one.
                fruitless = received > 0 && !locked && ex is not InvalidDataException ? 0 : fruitless + 1;
                if (fruitless >= MaxFruitlessAttemptsPerFile)
                {
                    // A stall surfaces as a cancellation of the linked token while the caller's
                    // token is still live, so it is reported as a stall rather than by its
                    // message.
                    string reason = ex is OperationCanceledException ? T.DownloadStalled.ToString() : ex.Message;
                    throw new IOException(f.Path + ": " + reason, ex);
                }
                // Only when the staged files cannot be cleared does the next attempt move to a
                // fresh "~N" name.
                if (locked && !DiscardStaged(f))
                    generation++;
                // Backoff grows with the fruitless count and is capped at ten seconds: 4, 6, 8,
                // then 10 seconds.
                await Task.Delay(TimeSpan.FromSeconds(Math.Min(10, 2 * (fruitless + 1))), ct);
            }
        }
    }

    /// <summary>Clears every staged file of a hash, including "<hash>~N" generation names a locked
    /// file pushed the download onto. Best effort: a file still in use counts as a loss rather than
    /// throwing a second error from error handling.</summary>
    private static bool DiscardStaged(ManifestFile f)
    {
        bool all = true;
        foreach (string file in Directory.EnumerateFiles(LauncherPaths.StagingDir, f.Hash + "*"))
        {
            try { File.Delete(file); }
            catch (Exception) { all = false; }
        }
        return all;
    }

    private static async Task DownloadBlobAsync(ManifestFile f, int generation, Action<long> onBytes, Action onReceived, CancellationToken ct)
    {
        string staged = Path.Combine(LauncherPaths.StagingDir, f.Hash);
        // A blob already staged and verified by an earlier run counts as fully downloaded without
        // touching the network.
        if (File.Exists(staged) && new FileInfo(staged).Length == f.Size && HashFile(staged) == f.Hash)
        {
            onBytes(f.PackedSize);
            return;
        }

        // Later generations land in a filename no earlier, locked attempt touches.
        string stem = generation == 0 ? staged : $"{staged}~{generation}";
        // Blobs arrive Brotli-compressed; the packed bytes are staged and resumed by Range before
        // they are inflated and hashed.
        string packed = stem + ".br.part";
        long have = File.Exists(packed) ? new FileInfo(packed).Length : 0;
        // A partial file longer than the packed size cannot be resumed, so it is discarded and the
        // download starts over.
        if (have > f.PackedSize)
        {
            await WhenUnlockedAsync(() => { File.Delete(packed); return true; }, ct);
            have = 0;
        }
        // Bytes already on disk are reported up front so progress starts where the resume begins.
        onBytes(have);

        if (have < f.PackedSize)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, LauncherPaths.BlobUrl(f.Hash));
            if (have > 0)
                request.Headers.Range = new(have, null);

            using var stall = CancellationTokenSource.CreateLinkedTokenSource(ct);
            stall.CancelAfter(StallTimeout);   // armed before the connect: a peer that vanished mid-
                                               // connect or mid-header must fail and retry, not hang

            using HttpResponseMessage response =
                await Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, stall.Token);
            response.EnsureSuccessStatusCode();
            // With a Range request, only 206 means the body continues the partial file; a plain
            // 200 is the whole object and the file is recreated.
            if (have > 0 && response.StatusCode != HttpStatusCode.PartialContent)
            {
                onBytes(-have);     // server ignored the range and sent the whole object
                have = 0;
            }
            await using (Stream network = await response.Content.ReadAsStreamAsync(stall.Token))
            {
                await using FileStream output = await WhenUnlockedAsync(() => new FileStream(
                    packed, have > 0 ? FileMode.Append : FileMode.Create,
                    FileAccess.Write, FileShare.None, 65536, true), ct);
                var buffer = new byte[65536];
                while (true)
                {
                    // CancelAfter on an existing source re-arms the deadline, so the timeout
                    // measures silence, not total duration.
                    stall.CancelAfter(StallTimeout);   // resets on every chunk that moves
                    int read = await network.ReadAsync(buffer, stall.Token);
                    if (read == 0)
                        break;
                    // The write uses the caller's token, not the stall token, so a stall cannot
                    // cancel a write midway.
                    await output.WriteAsync(buffer.AsMemory(0, read), ct);
                    onBytes(read);
                    onReceived();
                }
            }
        }

        // A body that ended before its declared length would otherwise fail the blob later with a
        // hash error, and a re-send from byte zero after that loses everything already received.
        if (new FileInfo(packed).Length != f.PackedSize)
            throw new IOException(T.DownloadInterrupted.Format(f.Path));

        string partial = stem + ".part";
        // Raised before opening the files and lowered in finally, so the window never stays stuck
        // on unpacking after an error.
        Interlocked.Increment(ref unpacking);
        string hash;
        try
        {
            await using FileStream input = await WhenUnlockedAsync(() => new FileStream(
                packed, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete, 65536, true), ct);
            await using var brotli = new BrotliStream(input, CompressionMode.Decompress);
            await using FileStream output = await WhenUnlockedAsync(() => new FileStream(
                partial, FileMode.Create, FileAccess.Write, FileShare.Read | FileShare.Delete, 65536, true), ct);
            using var hasher = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
            var buffer = new byte[65536];
            int read;
            while ((read = await brotli.ReadAsync(buffer, ct)) > 0)
            {
                hasher.AppendData(buffer, 0, read);
                await output.WriteAsync(buffer.AsMemory(0, read), ct);
            }
            // The hash covers the inflated bytes, since manifest hashes and staged names refer to
            // unpacked content.
            hash = Convert.ToHexStringLower(hasher.GetHashAndReset());
        }
        finally
        {
            Interlocked.Decrement(ref unpacking);
        }
        if (hash != f.Hash)
        {
            // Both the inflated and packed files go on a mismatch, so the retry fetches from byte
            // zero instead of resuming corrupt data.
            TryDelete(partial);
            TryDelete(packed);
            throw new InvalidDataException(T.ChecksumMismatch.Format(f.Path));
        }
        await MoveOrCopyAsync(partial, staged, ct);
        TryDelete(packed);
    }

    /// <summary>Access denied, or a sharing or lock violation: a file held open by another process.</summary>
    private static bool IsLocked(Exception e) =>
        e is UnauthorizedAccessException ||
        (e is IOException io && (io.HResult & 0xffff) is 32 or 33);

    /// <summary>Retries <paramref name="op"/> until the files it touches are released, for up to
    /// <see cref="FileLockWait"/>. Counts as contention while it waits, and retries back off from a
    /// quarter second to three seconds.</summary>
    private static async Task<T> WhenUnlockedAsync<T>(Func<T> op, CancellationToken ct)
    {
        DateTime giveUp = DateTime.UtcNow + FileLockWait;
        bool waiting = false;
        try
        {
            int delay = 250;
            while (true)
            {
                try { return op(); }
                catch (Exception e) when (IsLocked(e) && DateTime.UtcNow < giveUp)
                {
                    if (!waiting)
                    {
                        waiting = true;
                        Interlocked.Increment(ref lockWaiters);
                    }
                    await Task.Delay(delay, ct);
                }
                // Delay doubles after every failed try: 250, 500, 1000, 2000, then 3000 ms from
                // then on.
                delay = Math.Min(delay * 2, 3000);
            }
        }
        finally
        {
            if (waiting)
                Interlocked.Decrement(ref lockWaiters);
        }
    }

    /// <summary>
    /// Blocks on the async wait for the synchronous install step, which already runs on a pool
    /// thread.
    /// </summary>
    private static void WhenUnlocked(Action op) =>
        WhenUnlockedAsync(() => { op(); return true; }, CancellationToken.None)
            .GetAwaiter().GetResult();

    /// <summary>Renames the file, falling back to a copy once the target is released when the
    /// rename runs into a lock.</summary>
    private static async Task MoveOrCopyAsync(string from, string to, CancellationToken ct)
    {
        try
        {
            File.Move(from, to, overwrite: true);
        }
        catch (Exception e) when (IsLocked(e))
        {
            await WhenUnlockedAsync(() => { File.Copy(from, to, overwrite: true); return true; }, ct);
            TryDelete(from);
        }
    }

    private static void TryDelete(string path)
    {
        try { File.Delete(path); } catch (Exception) { /* best effort */ }
    }

    private void Apply(string gameDir, Manifest manifest, List<ManifestFile> needed)
    {
        // Refcount staged sources so the last consuming copy can move() and free staging space.
        var remaining = needed.GroupBy(f => f.Hash).ToDictionary(g => g.Key, g => g.Count());
        foreach (ManifestFile f in needed)
        {
            string target = Path.Combine(gameDir, f.Path);
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            string staged = Path.Combine(LauncherPaths.StagingDir, f.Hash);
            // Earlier paths sharing a hash get copies; the last one takes the staged file by a
            // move, which leaves nothing to copy afterwards.
            if (--remaining[f.Hash] == 0)
                MoveOrCopyAsync(staged, target, CancellationToken.None).GetAwaiter().GetResult();
            else
                WhenUnlocked(() => File.Copy(staged, target, overwrite: true));
            // The record uses the written file's own size and time, so the next IsUpToDate check
            // matches the cache without re-hashing.
            var written = new FileInfo(target);
            Local.Files[f.Path] = new InstalledFile { Size = written.Length, MtimeTicks = written.LastWriteTimeUtc.Ticks, Hash = f.Hash };
        }

        // Remove files the new build no longer ships.
        var keep = manifest.Files.Select(f => f.Path).ToHashSet(StringComparer.Ordinal);
        // ToList snapshots the keys, because entries are removed from the dictionary inside the
        // loop.
        foreach (string p in Local.Files.Keys.Where(p => !keep.Contains(p)).ToList())
        {
            try { File.Delete(Path.Combine(gameDir, p)); } catch (Exception) { /* best effort */ }
            Local.Files.Remove(p);
        }

        // Set the exec bit on the launch binary and, on macOS, on the main executable of every app
        // bundle, since the downloaded files are written without it.
        foreach (string binary in (OperatingSystem.IsMacOS()
                     ? manifest.Files.Select(f => f.Path).Where(p => p.Contains("/Contents/MacOS/", StringComparison.Ordinal)).Append(manifest.Exe)
                     : [manifest.Exe]).Distinct())
        {
            string binaryPath = Path.Combine(gameDir, binary);
            // Windows has no Unix mode bits, so the loop does nothing there.
            if (!OperatingSystem.IsWindows() && File.Exists(binaryPath))
                File.SetUnixFileMode(binaryPath, File.GetUnixFileMode(binaryPath)
                    | UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);
        }

        // The install state is written only after all files are in place, so an interrupted apply
        // is re-verified on the next run.
        Local.Version = manifest.Version;
        Local.Exe = manifest.Exe;
        Local.Save();
        // Staging is removed only after the state is saved; staged blobs are no longer needed once
        // copied.
        try { Directory.Delete(LauncherPaths.StagingDir, recursive: true); } catch (Exception) { /* best effort */ }
    }

    /// <summary>Raised while an update waits for the game to close: true when the wait starts, false
    /// once the game has exited.</summary>
    public event Action<bool>? GameRunningChanged;

    /// <summary>Whether the game this install belongs to still has a process running.</summary>
    public bool IsInstalledGameRunning => Local.Exe is { } exe && IsGameRunning(exe);

    /// <summary>Removes every installed file and the directories it leaves empty, and forgets the
    /// install. Returns false without touching anything while the game is running.</summary>
    public bool DeleteInstalledGame()
    {
        if (IsInstalledGameRunning)
            return false;
        string gameDir = LauncherPaths.GameDir;
        var directories = new HashSet<string>(StringComparer.Ordinal);
        foreach (string p in Local.Files.Keys)
        {
            string path = Path.Combine(gameDir, p);
            try { File.Delete(path); } catch (Exception) { /* best effort */ }
            // Only directories strictly below the game directory are collected, so the game
            // directory itself is never removed.
            for (string? dir = Path.GetDirectoryName(path); dir != null && dir.Length > gameDir.Length; dir = Path.GetDirectoryName(dir))
                directories.Add(dir);
        }

        // Deepest directories first, so a parent is only checked once its children are gone.
        foreach (string dir in directories.OrderByDescending(d => d.Length))
        {
            try
            {
                // Directories holding anything not listed in the install, such as saves or logs,
                // are left in place.
                if (Directory.Exists(dir) && !Directory.EnumerateFileSystemEntries(dir).Any())
                    Directory.Delete(dir);
            }
            catch (Exception) { /* best effort */ }
        }

        Local.Files.Clear();
        // The version and exe are cleared too, so HasPlayableInstall reports false afterwards.
        Local.Version = null;
        Local.Exe = null;
        Local.Save();
        return true;
    }

    /// <summary>Whether a process runs the build at <c>GameDir/<paramref name="exe"/></c>. Other
    /// builds living elsewhere on the computer are not involved.</summary>
    public static bool IsGameRunning(string exe)
    {
        List<Process> games = FindGameProcesses(exe);
        // Matches are used only for the count, so every process handle is released right away.
        games.ForEach(p => p.Dispose());
        return games.Count > 0;
    }

    /// <summary>Asks every running process of the installed build to close, and kills those still
    /// running once the grace period is over.</summary>
    public void StopInstalledGame(TimeSpan grace)
    {
        if (Local.Exe is not { } exe) return;
        List<Process> games = FindGameProcesses(exe);
        try
        {
            foreach (Process game in games)
            {
                try { game.CloseMainWindow(); } catch (Exception) { /* best effort */ }
            }
            DateTime deadline = DateTime.UtcNow + grace;
            foreach (Process game in games)
            {
                try
                {
                    // One shared deadline: games closing late leave less wait for the rest, so the
                    // total stays within the grace period.
                    int left = (int)Math.Max(0, (deadline - DateTime.UtcNow).TotalMilliseconds);
                    if (!game.WaitForExit(left))
                        game.Kill(entireProcessTree: true);
                }
                catch (Exception) { /* best effort */ }
            }
        }
        finally
        {
            games.ForEach(p => p.Dispose());
        }
    }

    // The match is done by the resolved path of the main module; on Windows the image name must
    // match as well.
    private static List<Process> FindGameProcesses(string exe)
    {
        string gameExe = Path.GetFullPath(Path.Combine(LauncherPaths.GameDir, exe));
        string imageName = Path.GetFileNameWithoutExtension(exe);
        var matches = new List<Process>();
        foreach (Process process in Process.GetProcesses())
        {
            try
            {
                // Name first, path second: reading the main module is the expensive part.
                if ((!OperatingSystem.IsWindows() || string.Equals(process.ProcessName, imageName, StringComparison.OrdinalIgnoreCase)) &&
                    string.Equals(process.MainModule?.FileName, gameExe,
                                  OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                {
                    matches.Add(process);
                    continue;
                }
            }
            catch (Exception) { /* system or already-exited process */ }
            // Every non-matching process handle is disposed here; matched ones are owned by the
            // caller.
            process.Dispose();
        }
        return matches;
    }

    public Process LaunchGame(string launchTicket)
    {
        string gameDir = LauncherPaths.GameDir;
        string exe = Local.Exe ?? throw new InvalidOperationException(T.GameNotInstalled.ToString());
        // Records where this launcher's executable lives.
        try { File.WriteAllText(LauncherPaths.LauncherPathMarker, Environment.ProcessPath ?? ""); }
        catch (Exception) { /* best effort */ }
        string gameExe = Path.Combine(gameDir, exe);

        var info = new ProcessStartInfo(gameExe)
        {
            WorkingDirectory = gameDir,
            UseShellExecute = false,
        };
        // The launch ticket travels only through this child's environment, never through argv or a
        // file; an inherited launcher message is not passed on.
        info.Environment["ALDENIA_LAUNCH_TICKET"] = launchTicket;
        // Removed so a message meant for the launcher is not inherited by the game from this
        // process's environment.
        info.Environment.Remove("ALDENIA_LAUNCHER_MESSAGE");
        info.Environment[LauncherHeartbeat.EnvVar] = LauncherPaths.HeartbeatPath;
        info.Environment[LauncherLanguage.EnvLanguage] = LauncherLanguage.Current;
        info.Environment[LauncherLanguage.EnvLanguageFile] = LauncherLanguage.FilePath;

        return Process.Start(info)!;
    }

    private static string HashFile(string path)
    {
        using FileStream stream = new(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 65536);
        return Convert.ToHexStringLower(SHA256.HashData(stream));
    }

    private static void ValidateRelativePath(string path)
    {
        // Manifest paths are combined with the game directory, so rooted paths and ".." segments
        // are rejected before any file is touched.
        if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path) ||
            path.Split('/', '\\').Any(seg => seg == ".."))
            throw new InvalidDataException(T.InvalidManifestPath.Format(path));
    }

    /// The site's answer about which launcher version it requires.
    private sealed record RequiredVersionResponse([property: JsonPropertyName("display_version")] string DisplayVersion);
}
