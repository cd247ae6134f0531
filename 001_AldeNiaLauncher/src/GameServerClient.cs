using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using AldeNia.Shared.Protocol;

namespace AldeNia.Launcher;

/// <summary>
/// TCP connection helpers for the game server: address candidates, connecting with a timeout, and TLS
/// certificate validation with CA pinning.
/// </summary>
internal static class GameServerClient
{
    // IP daná: nechytáme se toho, že se doména odkázala na jiné servery (search results).
    private static string ServerHost => LauncherPaths.GameServerAddress;

    // Public DNS name ultimately resolving to the IP above — lets us treat the same real host as one responder
    // even if a client reaches it through ISP DNS search-domain suffixing.
    private const string ServerHostName = "game-server.example";
    private static int ServerPort => LauncherPaths.GameServerPort;

    /// <summary>The user cannot reach the game server at the moment.</summary>
    public sealed class UnreachableException : Exception
    {
        public UnreachableException(string message, Exception inner = null) : base(message, inner) { }
    }

    private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(6);
    private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(20);

    /// <summary>CA pin: SHA-256 of the DER bytes of each trusted CA certificate. Applied only when the platform has
    /// reported chain errors; the chain is then accepted only if it contains one of these certificates.</summary>
    private static readonly string[] PinnedCaSha256 =
    [
        "a2372d06431e9716365eeed47ec020351497d182fcc038e457e58168a03cac07",
        "0fc0901cca2bae9e9fdbb02d50d02f1094f7b36672086991b9e897626dc485f0",
        "96bcec06264976f37460779acf28c5a7cfe8a3c0aae11a8ffcee05c0bddf08c6",
        "69729b8e15a86efc177a57afb7171dfc64add28c2fca8cf1507e34453ccb1470",
        "ee5f7abd6981bb0255632cd8f49283451b4b18844d12040b44ee00f07b8fe2c6",
    ];

    public record struct ServerStatus(
        bool Online,
        bool Maintenance,
        /// <summary>Unix-second end of the maintenance window; 0 = unknown/none.</summary>
        long MaintenanceEndUnixSeconds = 0,
        bool MayPlayDuringMaintenance = false,
        bool IsAdmin = false,
        /// <summary>Full launcher status response.</summary>
        LauncherStatusResult Info = null);

    // Try the fixed IP first, then the public name's IPv6 and remaining IPv4 addresses; each attempt gets its own
    // connect timeout.
    private static async Task<TcpClient> ConnectAsync(CancellationToken ct)
    {
        Exception last = null;
        // Candidates are tried strictly in list order, so the fixed IP always gets the first
        // attempt.
        foreach (var address in await AddressCandidatesAsync(ct))
        {
            var client = new TcpClient(address.AddressFamily) { NoDelay = true };
            try
            {
                // Linked to the caller's token so either the per-address timeout or the caller can
                // cancel; a fresh source per address keeps one slow address from eating the next
                // one's budget.
                using var connectCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                connectCts.CancelAfter(ConnectTimeout);
                await client.ConnectAsync(address, ServerPort, connectCts.Token);
                return client;
            }
            catch (Exception e) when (!ct.IsCancellationRequested)
            {
                last = e;
                // The failed client is disposed here; on success ownership passes to the caller,
                // who must dispose it.
                client.Dispose();
            }
            catch
            {
                // A cancelled attempt disposes its client too.
                client.Dispose();
                throw;
            }
        }

        // The last address's error is rethrown; the fallback exception applies only if no
        // candidate was tried, which the always-present literal makes unreachable in practice.
        throw last ?? new SocketException((int)SocketError.HostUnreachable);
    }

    private static async Task<List<IPAddress>> AddressCandidatesAsync(CancellationToken ct)
    {
        var literal = IPAddress.Parse(ServerHost);
        List<IPAddress> candidates = [literal];
        try
        {
            var addresses = await Dns.GetHostAddressesAsync(ServerHostName, ct);
            // IPv6 addresses come before IPv4 ones. The literal is not removed from this list, so
            // only an IPv4 duplicate of it is filtered.
            candidates.AddRange(addresses.Where(a => a.AddressFamily == AddressFamily.InterNetworkV6));
            candidates.AddRange(addresses.Where(a => a.AddressFamily == AddressFamily.InterNetwork && !a.Equals(literal)));
        }
        catch (Exception) when (!ct.IsCancellationRequested)
        {
            // Keep the literal fallback; a failed name lookup is not fatal.
        }
        return candidates;
    }

    private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) =>
        // Platform validation remains primary; on chain errors alone the chain is accepted only when it
        // contains one of the pinned CA certificates.
        errors == SslPolicyErrors.None || (
            errors == SslPolicyErrors.RemoteCertificateChainErrors &&
            certificate != null && chain != null &&
            chain.ChainElements.Any(element =>
                PinnedCaSha256.Contains(Convert.ToHexStringLower(SHA256.HashData(element.Certificate.RawData)))));

    /// <summary>
    /// One login, registration, session check or launch-ticket request. Throws only
    /// UnreachableException (with the text to show) or OperationCanceledException.
    /// </summary>
    public static async Task<LauncherAuthResult> LauncherAuthAsync(LauncherAuthRequest request, CancellationToken ct)
    {
        request.Os = LauncherPaths.Platform;
        request.DeviceId = DeviceId;
        request.AcceptedTerms = Installer.AcceptedTermsVersion();
        request.Language = LauncherLanguage.Current;
        var (_, payload) = await ExchangeAsync(Opcodes.LauncherAuthRequest, request, Opcodes.LauncherAuthResult, ct);
        LauncherAuthResult result = Read(payload, LauncherAuthResult.ReadFrom);
        if (!result.Success)
            result.ErrorMessage = RefusalText(result.ErrorMessage);
        return result;
    }

    /// <summary>Server state for the status dot, the counters and the account; offline instead of
    /// an error when the server cannot be reached.</summary>
    public static async Task<ServerStatus> ProbeAsync(CancellationToken ct)
    {
        try
        {
            var request = new LauncherStatusRequest
            {
                SessionToken = LauncherSession.Token,
                DeviceId = DeviceId,
                Language = LauncherLanguage.Current,
            };
            var (hello, payload) = await ExchangeAsync(Opcodes.LauncherStatusRequest, request, Opcodes.LauncherStatusResult, ct);
            LauncherStatusResult info = Read(payload, LauncherStatusResult.ReadFrom);
            return new ServerStatus(true, hello.Maintenance, hello.MaintenanceEndUnixSeconds,
                info.MayPlayDuringMaintenance, info.IsAdmin, info);
        }
        catch (UnreachableException)
        {
            return new ServerStatus(Online: false, Maintenance: false);
        }
    }

    /// <summary>Connects over TLS, reads the server's hello, sends one request and reads its reply.</summary>
    private static async Task<(ServerHello Hello, byte[] Payload)> ExchangeAsync(byte opcode, IWireMessage request,
        byte replyOpcode, CancellationToken ct)
    {
        TcpClient client;
        try
        {
            client = await ConnectAsync(ct);
        }
        catch (Exception e) when (!ct.IsCancellationRequested)
        {
            throw new UnreachableException(T.CannotReachServer.ToString(), e);
        }
        using (client)
        {
            using var reply = CancellationTokenSource.CreateLinkedTokenSource(ct);
            reply.CancelAfter(ReplyTimeout);
            try
            {
                await using var tls = new SslStream(client.GetStream(), false, ValidateServerCertificate);
                await tls.AuthenticateAsClientAsync(new SslClientAuthenticationOptions { TargetHost = ServerHostName }, reply.Token);
                var (helloOpcode, helloPayload) = await PacketFramer.ReadFrameAsync(tls, reply.Token);
                if (helloOpcode != Opcodes.ServerHello)
                    throw new UnreachableException(T.ServerUnexpected.ToString());
                ServerHello hello = Read(helloPayload, ServerHello.ReadFrom);

                using (var buffer = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(buffer))
                        request.WriteTo(writer);
                    await PacketFramer.WriteFrameAsync(tls, opcode, buffer.ToArray(), reply.Token);
                }
                var (answerOpcode, payload) = await PacketFramer.ReadFrameAsync(tls, reply.Token);
                if (answerOpcode != replyOpcode)
                    throw new UnreachableException(T.ServerUnexpected.ToString());
                return (hello, payload);
            }
            catch (Exception e) when (e is not UnreachableException && !ct.IsCancellationRequested)
            {
                // A refused certificate, a dropped connection or no reply in time all end here.
                throw new UnreachableException(T.ConnectionLost.ToString(), e);
            }
        }
    }

    private static TMessage Read<TMessage>(byte[] payload, Func<BinaryReader, TMessage> read)
    {
        try
        {
            using var reader = new BinaryReader(new MemoryStream(payload));
            return read(reader);
        }
        catch (Exception e) when (e is IOException or FormatException)
        {
            throw new UnreachableException(T.ServerUnexpected.ToString(), e);
        }
    }

    /// <summary>A stable, anonymous id of this computer: a hash of its network hardware addresses.</summary>
    private static string DeviceId => deviceId ??= Convert.ToHexStringLower(SHA256.HashData(
        NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .SelectMany(n => n.GetPhysicalAddress().GetAddressBytes())
            .Concat(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))
            .ToArray()))[..32];

    private static string? deviceId;

    /// <summary>
    /// Only server text starting exactly with "Too many" (ordinal, case-sensitive) is replaced by
    /// the localized message; anything else is shown verbatim.
    /// </summary>
    private static string RefusalText(string serverText) => serverText.StartsWith("Too many", StringComparison.Ordinal) ? T.TooManyAttempts.ToString() : serverText;
}
