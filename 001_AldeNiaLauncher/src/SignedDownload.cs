/*
 * Downloads a JSON document and its detached .sig file in parallel and checks the base64 ECDSA
 * SHA-256 signature over the raw bytes against the embedded public key. Only after that check does
 * it deserialize the document.
 */
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;

namespace AldeNia.Launcher;

internal static class SignedDownload
{
    public static async Task<T> GetVerifiedJsonAsync<T>(HttpClient http, string url, CancellationToken ct)
    {
        // A tick-based query suffix makes every request URL unique, so caches cannot return stale
        // copies; the .sig URL gets the same suffix.
        var cacheBust = "?t=" + DateTime.UtcNow.Ticks.ToString();
        var body = http.GetByteArrayAsync(url + cacheBust, ct);
        var sig = http.GetStringAsync(url + ".sig" + cacheBust, ct);
        await Task.WhenAll(body, sig);

        using var ecdsa = ECDsa.Create();
        ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(LauncherPaths.UpdateSigningKey), out _);

        byte[] signature;
        try
        {
            signature = Convert.FromBase64String(sig.Result.Trim());
        }
        catch (FormatException)
        {
            throw new InvalidDataException(AldeNia.Launcher.T.InvalidSignature.ToString());
        }

        // Verification runs on the exact downloaded bytes before any parsing, and a mismatch
        // throws.
        if (!ecdsa.VerifyData(body.Result, signature, HashAlgorithmName.SHA256))
            throw new InvalidDataException(AldeNia.Launcher.T.SignatureMismatch.ToString());

        var result = JsonSerializer.Deserialize<T>(body.Result);
        // A JSON literal null deserializes to null and is rejected here.
        if (result is null)
            throw new InvalidDataException(AldeNia.Launcher.T.EmptyResponse.ToString());
        return result;
    }
}
