/*
 * Pairs with Discord through the system browser using PKCE. It makes a random state and verifier,
 * passes the state, the SHA-256 challenge and a loopback port to openUrl, then serves minimal HTTP
 * on that port. When a callback with a matching state arrives, it returns the ticket together with
 * the verifier. The wait is capped at ten minutes and also ends on the caller's cancellation.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace AldeNia.Launcher;

/// <summary>
/// Discord párování přes systémový prohlížeč s PKCE — klient nikdy nezná Discord client_secret.
/// </summary>
internal static class DiscordLogin
{
    private static string BaseUrl => LauncherPaths.DiscordLoginUrl;
    /// <summary>
    /// Limits the whole wait for the callback; it is linked with the caller's token below.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(10);

    public sealed record Result(string Ticket, string Verifier);

    public static async Task<Result> RunAsync(Action<string> openUrl, CancellationToken ct)
    {
        // The state is echoed back in the callback and compared, so requests not started by this
        // call are refused. 24 bytes give a 32-character token and 32 bytes give 43.
        var state = RandomToken(24);
        var verifier = RandomToken(32);
        var challenge = Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));

        // Port 0 lets the OS choose a free loopback port, which is read back after Start.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        try
        {
            listener.Start();
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException(T.DiscordStartFailed.ToString(), ex);
        }

        using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        timeoutCts.CancelAfter(Timeout);

        try
        {
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            openUrl($"{BaseUrl}/start?s={state}&c={challenge}&r=lb:{port}");

            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync(timeoutCts.Token);
                }
                catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                {
                    throw new InvalidOperationException(T.DiscordExpired.ToString());
                }

                using (client)
                {
                    // Five-second read and write limits stop a silent connection from blocking the
                    // loop; a read timeout surfaces as the IOException handled below.
                    client.ReceiveTimeout = 5000;
                    client.SendTimeout = 5000;
                    var stream = client.GetStream();

                    string requestLine;
                    try
                    {
                        requestLine = ReadRequestLine(stream);
                    }
                    catch (IOException)
                    {
                        // A browser's idle connection that sends nothing is dropped, and the wait
                        // for the callback goes on.
                        continue;
                    }
                    var parts = requestLine.Split(' ');
                    // A line such as 'GET /discord?s=..&t=.. HTTP/1.1' puts the path and query in
                    // parts[1]; an empty line gives an empty path.
                    var path = parts.Length >= 2 ? parts[1] : string.Empty;

                    if (!path.StartsWith("/discord?", StringComparison.Ordinal))
                    {
                        // Any other path gets an empty 404, and the loop keeps waiting.
                        WriteResponse(stream, "404 Not Found", string.Empty);
                        continue;
                    }

                    var query = ParseQuery(path["/discord?".Length..]);
                    // A missing or different state gets an error page but does not end the wait.
                    if (query.GetValueOrDefault("s") != state)
                    {
                        WriteResponse(stream, "400 Bad Request",
                            ResultPage(T.BrowserInvalidRequest.ToString(), T.BrowserStartAgain.ToString(), false));
                        continue;
                    }

                    var ticket = query.GetValueOrDefault("t") ?? string.Empty;
                    // An e=denied value, or a missing or empty ticket, counts as cancelled.
                    var denied = query.GetValueOrDefault("e") == "denied" || ticket.Length == 0;
                    // The page is written before the throw, so the browser shows the outcome in
                    // both cases.
                    WriteResponse(stream, "200 OK", denied
                        ? ResultPage(T.BrowserCancelled.ToString(), T.BrowserCanClose.ToString(), false)
                        : ResultPage("AldeNia ✔", T.BrowserCanCloseAldeNia.ToString(), true));

                    if (denied)
                    {
                        throw new InvalidOperationException(T.DiscordCancelled.ToString());
                    }

                    return new Result(ticket, verifier);
                }
            }
        }
        finally
        {
            // Stop releases the port on success, error, timeout or cancellation.
            listener.Stop();
        }
    }

    /// <summary>
    /// Returns the text before the first CRLF, or an empty string if the connection closes first or
    /// 8192 bytes arrive without one.
    /// </summary>
    private static string ReadRequestLine(NetworkStream stream)
    {
        var buffer = new byte[8192];
        var total = 0;
        while (total < buffer.Length)
        {
            var read = stream.Read(buffer, total, buffer.Length - total);
            if (read <= 0)
            {
                break;
            }

            total += read;
            // The whole buffer is decoded again on each pass, so a line split across reads is
            // still found.
            var data = Encoding.ASCII.GetString(buffer, 0, total);
            var eol = data.IndexOf("\r\n", StringComparison.Ordinal);
            if (eol >= 0)
            {
                return data[..eol];
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Pieces without '=' or with an empty key are skipped, later duplicates overwrite earlier
    /// ones, and '+' becomes a space before percent-decoding, so 's=ab&amp;t=x%2By+z' gives s=ab
    /// and t='x+y z'.
    /// </summary>
    private static Dictionary<string, string> ParseQuery(string query)
    {
        var result = new Dictionary<string, string>();
        foreach (var piece in query.Split('&'))
        {
            var index = piece.IndexOf('=');
            if (index > 0)
            {
                result[piece[..index]] = Uri.UnescapeDataString(piece[(index + 1)..].Replace('+', ' '));
            }
        }

        return result;
    }

    /// <summary>
    /// Content-Length is the UTF-8 byte count rather than the character count, because the page can
    /// contain non-ASCII text such as the check mark.
    /// </summary>
    private static void WriteResponse(NetworkStream stream, string status, string html)
    {
        var body = Encoding.UTF8.GetBytes(html);
        var head = Encoding.ASCII.GetBytes(
            $"HTTP/1.1 {status}\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: {body.Length}\r\n" +
            "Cache-Control: no-store\r\nConnection: close\r\n\r\n");
        stream.Write(head);
        stream.Write(body);
        stream.Flush();
    }

    private static string ResultPage(string title, string text, bool ok)
    {
        var color = ok ? "#57F287" : "#ED4245";
        return
            "<!doctype html><html lang=\"cs\"><head><meta charset=\"utf-8\">" +
            "<meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">" +
            $"<title>AldeNia</title><style>{Style()}</style></head><body><div class=\"box\">" +
            "<div class=\"logo\">ALDENIA</div>" +
            $"<h1>{title}</h1>" +
            $"<p>{text}</p>" +
            "</div></body></html>";

        string Style() =>
            "body{margin:0;min-height:100vh;display:flex;align-items:center;justify-content:center;" +
            "background:#05070d;color:#e8ecf4;font-family:system-ui,-apple-system,Segoe UI,Roboto,sans-serif}" +
            ".box{max-width:420px;margin:16px;padding:32px 28px;border:1px solid #2a3350;border-radius:14px;" +
            "background:rgba(20,26,44,.85);text-align:center}" +
            ".logo{letter-spacing:.3em;font-weight:700;color:#F1C40F;margin-bottom:18px}" +
            $"h1{{font-size:22px;margin:0 0 12px;color:{color}}}" +
            "p{margin:0;line-height:1.5;color:#b8c0d6}";
    }

    private static string RandomToken(int bytes) => Base64Url(RandomNumberGenerator.GetBytes(bytes));

    /// <summary>
    /// Produces URL-safe Base64 with no padding, the form PKCE uses for the challenge.
    /// </summary>
    private static string Base64Url(byte[] data) =>
        Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
