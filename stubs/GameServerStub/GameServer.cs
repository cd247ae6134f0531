// Stands in for the game server's launcher endpoint (the real one at 203.0.113.10:7777, certificate for
// "game-server.example"): TLS over TCP, PacketFramer frames, the server's ServerHello first, then one
// LauncherStatusRequest or LauncherAuthRequest answered from GameServerStore, then the connection closes.
// On first start it makes its own CA (<data>/ca.pem, for SSL_CERT_FILE) and a server certificate issued by
// it (<data>/server.pfx), and reuses both later.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using AldeNia.Shared.Protocol;

namespace AldeNia.Stubs;

public sealed class GameServer : IAsyncDisposable
{
    /// <summary>The name the launcher validates the certificate for.</summary>
    public const string HostName = "game-server.example";
    private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(30);

    private readonly int requestedPort;
    private readonly CancellationTokenSource stopping = new();
    private TcpListener? listener;
    private SslStreamCertificateContext? certificate;
    private Task? acceptLoop;

    public GameServer(string dataDir, int port = 0)
    {
        Store = new GameServerStore(dataDir);
        requestedPort = port;
    }

    /// <summary>Accounts, settings and the operator commands (ban, maintenance, …).</summary>
    public GameServerStore Store { get; }
    public string DataDir => Store.DataDir;
    /// <summary>The CA that issued the server certificate, PEM; point SSL_CERT_FILE at it.</summary>
    public string CaPemPath => Path.Combine(DataDir, "ca.pem");
    public string ServerPfxPath => Path.Combine(DataDir, "server.pfx");
    /// <summary>The listening port (the chosen one when constructed with port 0, once started).</summary>
    public int Port => listener != null ? ((IPEndPoint)listener.LocalEndpoint).Port : requestedPort;
    /// <summary>One line per request, for the console.</summary>
    public Action<string>? Log { get; set; }

    public void Start()
    {
        Store.EnsureFiles();
        certificate = SslStreamCertificateContext.Create(EnsureCertificate(), additionalCertificates: null, offline: true);
        // Listens on loopback only, at the requested port or at one the system picks when given 0,
        // unlike the real endpoint's fixed public address and default port 7777. To reach this
        // stub, the launcher must be pointed here through ALDENIA_GAME_SERVER and
        // ALDENIA_GAME_PORT.
        listener = new TcpListener(IPAddress.Loopback, requestedPort);
        listener.Start();
        acceptLoop = AcceptLoopAsync(stopping.Token);
    }

    public async ValueTask DisposeAsync()
    {
        stopping.Cancel();
        listener?.Stop();
        if (acceptLoop != null) await acceptLoop.ConfigureAwait(false);
        stopping.Dispose();
    }

    private async Task AcceptLoopAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await listener!.AcceptTcpClientAsync(ct).ConfigureAwait(false);
            }
            catch (Exception) when (ct.IsCancellationRequested)
            {
                return;
            }
            catch (SocketException)
            {
                continue;
            }
            _ = ServeAsync(client, ct);
        }
    }

    private async Task ServeAsync(TcpClient client, CancellationToken stop)
    {
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(stop);
        timeout.CancelAfter(ConnectionTimeout);
        CancellationToken ct = timeout.Token;
        try
        {
            using (client)
            await using (var tls = new SslStream(client.GetStream(), leaveInnerStreamOpen: false))
            {
                await tls.AuthenticateAsServerAsync(
                    new SslServerAuthenticationOptions { ServerCertificateContext = certificate }, ct).ConfigureAwait(false);
                await PacketFramer.WriteFrameAsync(tls, Opcodes.ServerHello, Payload(Store.Hello()), ct).ConfigureAwait(false);

                var (opcode, payload) = await PacketFramer.ReadFrameAsync(tls, ct, maxPayloadSize: 64 * 1024).ConfigureAwait(false);
                using var reader = new BinaryReader(new MemoryStream(payload));
                switch (opcode)
                {
                    case Opcodes.LauncherStatusRequest:
                    {
                        LauncherStatusResult status = Store.Status(LauncherStatusRequest.ReadFrom(reader));
                        Log?.Invoke($"status: profile={(status.HasProfile ? status.Nickname : "-")} banned={status.Banned}");
                        await PacketFramer.WriteFrameAsync(tls, Opcodes.LauncherStatusResult, Payload(status), ct).ConfigureAwait(false);
                        break;
                    }
                    case Opcodes.LauncherAuthRequest:
                    {
                        LauncherAuthRequest request = LauncherAuthRequest.ReadFrom(reader);
                        LauncherAuthResult result = Store.Authenticate(request);
                        Log?.Invoke($"auth: {Describe(request)} -> {(result.Success ? "ok " + result.Nickname : result.ErrorCode + " " + result.ErrorMessage.ReplaceLineEndings(" | "))}");
                        await PacketFramer.WriteFrameAsync(tls, Opcodes.LauncherAuthResult, Payload(result), ct).ConfigureAwait(false);
                        break;
                    }
                    default:
                        Log?.Invoke($"unexpected opcode {opcode}, closing");
                        break;
                }
                await tls.ShutdownAsync().ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            // A client that went away or spoke something else, or a store file broken by hand: this
            // connection ends, the server goes on.
            Log?.Invoke("connection dropped: " + e.Message);
        }
    }

    private static string Describe(LauncherAuthRequest r) =>
        r.DiscordTicket.Length > 0 ? $"discord{(r.IsRegister ? " register " + r.Username : "")}"
        : r.IsRegister ? "register " + r.Username
        : r.Username.Length > 0 ? "password " + r.Username
        : r.RequestLaunchTicket ? "launch ticket" : "session token";

    private static byte[] Payload(IWireMessage message)
    {
        using var buffer = new MemoryStream();
        using (var writer = new BinaryWriter(buffer)) message.WriteTo(writer);
        return buffer.ToArray();
    }

    /// <summary>The server certificate with its key; made together with the CA when either file is missing.</summary>
    private X509Certificate2 EnsureCertificate()
    {
        if (File.Exists(ServerPfxPath) && File.Exists(CaPemPath))
            return X509CertificateLoader.LoadPkcs12FromFile(ServerPfxPath, password: null);

        DateTimeOffset now = DateTimeOffset.UtcNow;
        using var caKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var caRequest = new CertificateRequest("CN=AldeNia Stub CA, O=AldeNia stand-ins", caKey, HashAlgorithmName.SHA256);
        caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, true, 0, true));
        caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
        caRequest.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(caRequest.PublicKey, false));
        using X509Certificate2 ca = caRequest.CreateSelfSigned(now.AddDays(-1), now.AddYears(10));

        using var serverKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var request = new CertificateRequest($"CN={HostName}", serverKey, HashAlgorithmName.SHA256);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName(HostName);
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
        request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
        byte[] serial = RandomNumberGenerator.GetBytes(16);
        serial[0] &= 0x7F;
        using X509Certificate2 issued = request.Create(ca, now.AddDays(-1), now.AddYears(1), serial);
        using X509Certificate2 withKey = issued.CopyWithPrivateKey(serverKey);

        byte[] pfx = withKey.Export(X509ContentType.Pfx);
        File.WriteAllBytes(ServerPfxPath, pfx);
        File.WriteAllText(CaPemPath, ca.ExportCertificatePem() + "\n");
        return X509CertificateLoader.LoadPkcs12(pfx, password: null);
    }
}
