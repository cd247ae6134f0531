// Stands in for the update site (https://updates.example, LauncherPaths.UpdateBaseUrl): the signed game
// manifest and the Brotli blobs built from a folder of game files, the required game version, the signed
// launcher manifest and launcher file, and the news. Written from the launcher's readers of them:
// SignedDownload.GetVerifiedJsonAsync, GameUpdater (FetchManifestAsync, FetchRequiredVersionAsync,
// DownloadBlobAsync) and LauncherSelfUpdater (CheckAsync, DownloadVerifiedAsync).
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AldeNia.Stubs;

/// <summary>One file of the game manifest, with the launcher's short names (Manifest.cs): Size is the
/// unpacked size, Hash the lowercase hex SHA-256 of the unpacked file, PackedSize the Brotli blob's size.</summary>
public sealed record GameManifestFile(
    [property: JsonPropertyName("p")] string Path,
    [property: JsonPropertyName("s")] long Size,
    [property: JsonPropertyName("h")] string Hash,
    [property: JsonPropertyName("z")] long PackedSize);

public sealed record GameManifest(
    [property: JsonPropertyName("version")] string Version,
    [property: JsonPropertyName("exe")] string Exe,
    [property: JsonPropertyName("files")] List<GameManifestFile> Files);

/// <summary>The signed launcher manifest of one channel, as LauncherSelfUpdater reads it.</summary>
public sealed record LauncherRelease(
    [property: JsonPropertyName("version")] string Version,
    [property: JsonPropertyName("file")] string File,
    [property: JsonPropertyName("size")] long Size,
    [property: JsonPropertyName("sha256")] string Sha256);

/// <summary>The site folder's game.json. Required is the game version the site requires; empty means none.</summary>
public sealed record GameSettings(
    [property: JsonPropertyName("version")] string? Version,
    [property: JsonPropertyName("exe")] string? Exe,
    [property: JsonPropertyName("required")] string? Required);

/// <summary>One request the site answered: its path without the query, its Range header and the status sent.</summary>
public sealed record SiteRequest(string Path, string? Range, int Status);

/// <summary>
/// The update site over HTTP on 127.0.0.1, serving a site folder: game/ (the build's files),
/// game.json (settings), blobs/, manifest.json(.sig), launcher/ and news.json. The signing key is made
/// on first use and kept in the folder.
/// </summary>
public sealed class UpdateSite : IDisposable
{
    // Quality 5 packs well without making the build of a large game slow.
    private const int BrotliQuality = 5;
    private static readonly JsonSerializerOptions Indented = new() { WriteIndented = true };

    private readonly ECDsa key;
    private readonly List<SiteRequest> requests = [];
    private readonly ConcurrentDictionary<string, byte[]> corruptOnce = new();
    private readonly ConcurrentDictionary<string, long> cutOnce = new();
    private HttpListener? listener;

    /// <summary>Port 0 picks a free port. The key is loaded or made here, so PublicKey is known before Start.</summary>
    public UpdateSite(string siteDir, int port = 0)
    {
        SiteDir = Path.GetFullPath(siteDir);
        Directory.CreateDirectory(SiteDir);
        Port = port != 0 ? port : FreePort();
        key = LoadOrCreateKey(Path.Combine(SiteDir, "signing-key.pem"));
        PublicKey = Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());
        File.WriteAllText(Path.Combine(SiteDir, "signing-key.pub"), PublicKey + "\n");
    }

    public string SiteDir { get; }
    public int Port { get; }
    /// <summary>What the launcher's ALDENIA_UPDATE_URL takes.</summary>
    public string BaseUrl => "http://127.0.0.1:" + Port;
    /// <summary>Base64 SubjectPublicKeyInfo of the signing key: what the launcher's ALDENIA_UPDATE_KEY takes.</summary>
    public string PublicKey { get; }
    public string GameDir => Path.Combine(SiteDir, "game");
    public string BlobDir => Path.Combine(SiteDir, "blobs");
    public string LauncherDir => Path.Combine(SiteDir, "launcher");
    public string ManifestPath => Path.Combine(SiteDir, "manifest.json");
    public string NewsPath => Path.Combine(SiteDir, "news.json");
    private string SettingsPath => Path.Combine(SiteDir, "game.json");

    /// <summary>The launcher channel of this system, named as LauncherPaths.LauncherChannel names it.</summary>
    public static string CurrentChannel =>
        (OperatingSystem.IsWindows() ? "windows" : OperatingSystem.IsMacOS() ? "macos" : "linux") + "-" +
        RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();

    /// <summary>Receives one line per answered request and per build.</summary>
    public Action<string>? Log { get; set; }

    /// <summary>When set, blob requests with a Range header get the whole blob with 200, as a server
    /// that ignores ranges would answer.</summary>
    public bool IgnoreRange { get; set; }

    public bool IsRunning => listener is not null;

    /// <summary>game.json, read and written on every use, so edits to the file apply at once.</summary>
    public GameSettings Settings
    {
        get => File.Exists(SettingsPath)
            ? JsonSerializer.Deserialize<GameSettings>(File.ReadAllBytes(SettingsPath)) ?? new(null, null, null)
            : new(null, null, null);
        set => File.WriteAllBytes(SettingsPath, JsonSerializer.SerializeToUtf8Bytes(value, Indented));
    }

    /// <summary>The required game version that /game/required.json answers; null or empty gives 404.</summary>
    public string? Required
    {
        get => Settings.Required;
        set => Settings = Settings with { Required = value };
    }

    /// <summary>Builds the game from game.json when it names a version and exe and game/ exists, then listens.</summary>
    public void Start()
    {
        if (listener is not null)
            return;
        GameSettings settings = Settings;
        if (Directory.Exists(GameDir) && !string.IsNullOrEmpty(settings.Version) && !string.IsNullOrEmpty(settings.Exe))
            BuildGame();
        else
            Log?.Invoke($"No game built: {GameDir} and a version and exe in {SettingsPath} are needed.");

        var started = new HttpListener();
        started.Prefixes.Add($"http://127.0.0.1:{Port}/");
        started.Prefixes.Add($"http://localhost:{Port}/");
        started.Start();
        listener = started;
        _ = Task.Run(() => AcceptAsync(started));
    }

    /// <summary>Stops listening, so the site looks down; Start brings it back on the same port.</summary>
    public void Stop() => Interlocked.Exchange(ref listener, null)?.Close();

    public void Dispose()
    {
        Stop();
        key.Dispose();
    }

    /// <summary>Saves version, exe and required in game.json, then builds. A null required removes the requirement.</summary>
    public GameManifest BuildGame(string version, string exe, string? required = null)
    {
        Settings = new GameSettings(version, exe, required);
        return BuildGame();
    }

    /// <summary>Hashes every file under game/, writes the missing Brotli blobs to blobs/ and writes the
    /// signed manifest.json, from the version and exe in game.json.</summary>
    public GameManifest BuildGame()
    {
        GameSettings settings = Settings;
        if (string.IsNullOrWhiteSpace(settings.Version) || string.IsNullOrWhiteSpace(settings.Exe))
            throw new InvalidOperationException($"{SettingsPath} must name a version and an exe.");
        if (!Directory.Exists(GameDir))
            throw new DirectoryNotFoundException($"There is no game folder at {GameDir}.");
        Directory.CreateDirectory(BlobDir);

        var files = new List<GameManifestFile>();
        foreach (string full in Directory.EnumerateFiles(GameDir, "*", SearchOption.AllDirectories).Order(StringComparer.Ordinal))
        {
            string relative = Path.GetRelativePath(GameDir, full).Replace('\\', '/');
            // The stand-in game's own log, written beside it should it be run from this folder.
            if (relative == "game-run.log")
                continue;
            long size;
            string hash;
            using (FileStream input = File.OpenRead(full))
            {
                size = input.Length;
                hash = Convert.ToHexStringLower(SHA256.HashData(input));
            }
            // Blobs are named by their unpacked content, so one written by an earlier build is reused.
            string blob = Path.Combine(BlobDir, hash);
            if (!File.Exists(blob))
            {
                using (FileStream input = File.OpenRead(full))
                using (FileStream output = File.Create(blob + ".tmp"))
                    Pack(input, output);
                File.Move(blob + ".tmp", blob, overwrite: true);
            }
            files.Add(new GameManifestFile(relative, size, hash, new FileInfo(blob).Length));
        }

        string exe = settings.Exe.Replace('\\', '/');
        // The launcher counts a build as installed only when its exe is on disk, so the exe must be one of the files.
        if (!files.Any(f => f.Path == exe))
            throw new InvalidOperationException($"The exe \"{exe}\" is not a file under {GameDir}.");
        var manifest = new GameManifest(settings.Version, exe, files);
        WriteSigned(ManifestPath, JsonSerializer.SerializeToUtf8Bytes(manifest, Indented));
        Log?.Invoke($"Built game {manifest.Version}: {files.Count} files, {files.Sum(f => f.PackedSize)} bytes packed, exe {exe}.");
        return manifest;
    }

    /// <summary>Copies a launcher build into launcher/ under a name of its own and writes the signed
    /// launcher/{channel}.json naming it, with its size and SHA-256.</summary>
    public LauncherRelease PublishLauncher(string file, string version, string channel)
    {
        // CheckAsync refuses a file name with a slash: the file must sit directly under launcher/.
        string name = $"{channel}-{version}-{Path.GetFileName(file)}";
        if (!IsPlainName(channel) || !IsPlainName(name))
            throw new ArgumentException($"The channel and version must not hold path separators: {channel}, {version}.");
        Directory.CreateDirectory(LauncherDir);
        string target = Path.Combine(LauncherDir, name);
        File.Copy(file, target, overwrite: true);
        string sha256;
        using (FileStream input = File.OpenRead(target))
            sha256 = Convert.ToHexStringLower(SHA256.HashData(input));
        var release = new LauncherRelease(version, name, new FileInfo(target).Length, sha256);
        WriteSigned(Path.Combine(LauncherDir, channel + ".json"), JsonSerializer.SerializeToUtf8Bytes(release, Indented));
        Log?.Invoke($"Published launcher {version} for {channel} as {name}.");
        return release;
    }

    /// <summary>Makes the next answer for this blob a valid Brotli stream of the same size whose unpacked
    /// bytes differ in one byte: the download completes and then fails its checksum. The answer after
    /// that is right again.</summary>
    public void CorruptNextBlob(string hash)
    {
        byte[] packed = File.ReadAllBytes(Path.Combine(BlobDir, hash));
        byte[] content = Unpack(packed);
        // Changing one byte usually packs to the same size; a few places and values are tried.
        for (int attempt = 0; attempt < 256 && content.Length > 0; attempt++)
        {
            byte[] changed = (byte[])content.Clone();
            changed[(int)((long)(content.Length - 1) * (attempt % 16) / 15)] ^= (byte)(attempt / 16 + 1);
            using var output = new MemoryStream();
            Pack(new MemoryStream(changed), output);
            if (output.Length == packed.Length)
            {
                corruptOnce[hash] = output.ToArray();
                return;
            }
        }
        throw new InvalidOperationException(content.Length == 0
            ? $"Blob {hash} is an empty file, which has no wrong content of the same size."
            : $"No wrong content of the same packed size found for blob {hash}.");
    }

    /// <summary>The next answer for this blob announces its full length, then drops the connection after
    /// this many body bytes, so the launcher keeps a partial file and resumes it with a Range request.</summary>
    public void CutNextBlob(string hash, long afterBytes) => cutOnce[hash] = afterBytes;

    /// <summary>Every request answered so far, oldest first.</summary>
    public IReadOnlyList<SiteRequest> Requests
    {
        get { lock (requests) return requests.ToArray(); }
    }

    /// <summary>The requests for one blob, oldest first.</summary>
    public IReadOnlyList<SiteRequest> BlobRequests(string hash) =>
        Requests.Where(r => r.Path == "/game/blobs/" + hash).ToArray();

    public void ClearRequests()
    {
        lock (requests) requests.Clear();
    }

    private async Task AcceptAsync(HttpListener from)
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await from.GetContextAsync();
            }
            catch (Exception)
            {
                if (!from.IsListening) return;   // Stop closed the listener
                continue;   // only one connection failed
            }
            _ = Task.Run(() => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url?.AbsolutePath ?? "/";
        string? range = context.Request.Headers["Range"];
        try
        {
            // Query strings (the launcher's "?t=ticks") are not part of AbsolutePath.
            string[] parts = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (context.Request.HttpMethod != "GET")
                Reply(context, path, range, 405);
            else if (parts is ["game", "manifest.json"])
                ReplyFile(context, path, range, ManifestPath, "application/json");
            else if (parts is ["game", "manifest.json.sig"])
                ReplyFile(context, path, range, ManifestPath + ".sig", "text/plain");
            else if (parts is ["game", "required.json"])
                ReplyRequired(context, path, range);
            else if (parts is ["game", "blobs", string hash] && IsHash(hash))
                ReplyBlob(context, path, range, hash);
            else if (parts is ["launcher", string name] && IsPlainName(name))
                ReplyFile(context, path, range, Path.Combine(LauncherDir, name),
                    name.EndsWith(".json", StringComparison.Ordinal) ? "application/json"
                    : name.EndsWith(".sig", StringComparison.Ordinal) ? "text/plain" : "application/octet-stream");
            else if (parts is ["news.json"])
                ReplyFile(context, path, range, NewsPath, "application/json");
            else
                Reply(context, path, range, 404);
        }
        catch (Exception ex)
        {
            // A client that went away mid-body lands here too; the connection is dropped either way.
            Log?.Invoke($"{path}: {ex.GetType().Name}: {ex.Message}");
            try { context.Response.Abort(); } catch (Exception) { }
        }
    }

    private void ReplyRequired(HttpListenerContext context, string path, string? range)
    {
        string? required = Required;
        if (string.IsNullOrWhiteSpace(required))
        {
            Reply(context, path, range, 404);
            return;
        }
        byte[] body = JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, string> { ["display_version"] = required });
        Reply(context, path, range, 200, "application/json", new MemoryStream(body), 0, body.Length);
    }

    private void ReplyFile(HttpListenerContext context, string path, string? range, string file, string contentType)
    {
        if (!File.Exists(file))
        {
            Reply(context, path, range, 404);
            return;
        }
        using FileStream body = File.OpenRead(file);
        Reply(context, path, range, 200, contentType, body, 0, body.Length);
    }

    private void ReplyBlob(HttpListenerContext context, string path, string? range, string hash)
    {
        string file = Path.Combine(BlobDir, hash);
        if (!File.Exists(file))
        {
            Reply(context, path, range, 404);
            return;
        }
        using Stream body = corruptOnce.TryRemove(hash, out byte[]? wrong) ? new MemoryStream(wrong) : File.OpenRead(file);
        long length = body.Length;
        long? cut = cutOnce.TryRemove(hash, out long after) ? after : null;
        context.Response.AddHeader("Accept-Ranges", "bytes");

        // Only "bytes=N-" and "bytes=N-M" are understood; anything else gets the whole blob.
        if (!IgnoreRange && range is not null && range.StartsWith("bytes=", StringComparison.Ordinal) && !range.Contains(','))
        {
            string[] ends = range["bytes=".Length..].Split('-');
            if (ends.Length == 2 && long.TryParse(ends[0], out long start))
            {
                if (start >= length)
                {
                    context.Response.AddHeader("Content-Range", $"bytes */{length}");
                    Reply(context, path, range, 416);
                    return;
                }
                long end = long.TryParse(ends[1], out long last) ? Math.Min(last, length - 1) : length - 1;
                context.Response.AddHeader("Content-Range", $"bytes {start}-{end}/{length}");
                Reply(context, path, range, 206, "application/octet-stream", body, start, end - start + 1, cut);
                return;
            }
        }
        Reply(context, path, range, 200, "application/octet-stream", body, 0, length, cut);
    }

    /// <summary>Records the request, then sends count bytes of body from offset; with cutAfter, only that
    /// many are sent before the connection is dropped.</summary>
    private void Reply(HttpListenerContext context, string path, string? range, int status,
                       string? contentType = null, Stream? body = null, long offset = 0, long count = 0, long? cutAfter = null)
    {
        // Recorded before the body goes out, so a client that has the whole answer also finds it in Requests.
        lock (requests) requests.Add(new SiteRequest(path, range, status));
        Log?.Invoke($"{status} {path}{(range is null ? "" : " [" + range + "]")}{(cutAfter is null ? "" : $" (cut after {cutAfter} bytes)")}");

        HttpListenerResponse response = context.Response;
        response.StatusCode = status;
        response.ContentLength64 = count;
        if (contentType is not null)
            response.ContentType = contentType;
        if (body is not null)
        {
            body.Position = offset;
            long left = cutAfter is { } limit ? Math.Min(limit, count) : count;
            var buffer = new byte[65536];
            while (left > 0)
            {
                int read = body.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                if (read == 0)
                    break;
                response.OutputStream.Write(buffer, 0, read);
                left -= read;
            }
            if (cutAfter is not null)
            {
                response.OutputStream.Flush();
                response.Abort();
                return;
            }
        }
        response.Close();
    }

    /// <summary>Writes the body and, beside it, ".sig": base64 of the ECDSA P-256 signature over SHA-256 of
    /// the exact body bytes, in the IEEE P1363 form that SignedDownload's VerifyData checks.</summary>
    private void WriteSigned(string file, byte[] body)
    {
        string signature;
        lock (key)
            signature = Convert.ToBase64String(key.SignData(body, HashAlgorithmName.SHA256));
        File.WriteAllBytes(file + ".tmp", body);
        File.Move(file + ".tmp", file, overwrite: true);
        File.WriteAllText(file + ".sig.tmp", signature, Encoding.ASCII);
        File.Move(file + ".sig.tmp", file + ".sig", overwrite: true);
    }

    private static ECDsa LoadOrCreateKey(string pemFile)
    {
        ECDsa ecdsa = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        if (File.Exists(pemFile))
        {
            ecdsa.ImportFromPem(File.ReadAllText(pemFile));
            return ecdsa;
        }
        File.WriteAllText(pemFile, ecdsa.ExportPkcs8PrivateKeyPem());
        // The private key is readable by its owner only.
        if (!OperatingSystem.IsWindows())
            File.SetUnixFileMode(pemFile, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        return ecdsa;
    }

    private static void Pack(Stream input, Stream output)
    {
        using var brotli = new BrotliStream(output, new BrotliCompressionOptions { Quality = BrotliQuality }, leaveOpen: true);
        input.CopyTo(brotli);
    }

    private static byte[] Unpack(byte[] packed)
    {
        using var brotli = new BrotliStream(new MemoryStream(packed), CompressionMode.Decompress);
        using var output = new MemoryStream();
        brotli.CopyTo(output);
        return output.ToArray();
    }

    private static bool IsHash(string text) => text.Length == 64 && text.All(char.IsAsciiHexDigitLower);

    private static bool IsPlainName(string name) =>
        name.Length > 0 && name != "." && name != ".." && name.IndexOfAny(['/', '\\']) < 0;

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
