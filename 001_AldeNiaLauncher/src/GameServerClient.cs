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

    public readonly record struct ServerStatus(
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
    /// Only server text starting exactly with "Too many" (ordinal, case-sensitive) is replaced by
    /// the localized message; anything else is shown verbatim.
    /// </summary>
    private static string RefusalText(string serverText) => serverText.StartsWith("Too many", StringComparison.Ordinal) ? T.TooManyAttempts.ToString() : serverText;
}
