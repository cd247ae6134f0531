/*
 * Holds the login token and nickname in static properties and, when the user chooses to be
 * remembered, saves them as JSON in session.dat under DataRoot. On Windows the bytes are encrypted
 * for the current user; elsewhere the file is created readable and writable by its owner only.
 * TryLoad restores a saved session at startup, Set records a new login, and Forget clears both
 * memory and file.
 */
namespace AldeNia.Launcher;

using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

internal static class LauncherSession
{
    private static string FilePath => Path.Combine(LauncherPaths.DataRoot, "session.dat");

    public static string Token { get; private set; } = string.Empty;
    public static string Nickname { get; private set; } = string.Empty;
    public static bool Remember { get; private set; } = true;
    /// <summary>
    /// Only the token decides login state; the nickname may be empty.
    /// </summary>
    public static bool IsLoggedIn => Token.Length > 0;

    public static bool TryLoad()
    {
        try
        {
            if (!File.Exists(FilePath))
                return false;
            var raw = File.ReadAllBytes(FilePath);
            if (OperatingSystem.IsWindows())
                raw = ProtectedData.Unprotect(raw, null, DataProtectionScope.CurrentUser);
            var saved = JsonSerializer.Deserialize<Saved>(Encoding.UTF8.GetString(raw));
            if (saved is null || string.IsNullOrEmpty(saved.Token))
                return false;
            Token = saved.Token;
            Nickname = saved.Nickname ?? string.Empty;
            // Only remembered sessions are ever saved, so a loaded one is remembered by
            // definition.
            Remember = true;
            return true;
        }
        catch (Exception)
        {
            Forget();
            return false;
        }
    }

    public static void Set(string token, string nickname, bool remember)
    {
        Token = token;
        Nickname = nickname;
        Remember = remember;
        if (!remember)
        {
            DeleteFile();
            return;
        }
        try
        {
            Directory.CreateDirectory(LauncherPaths.DataRoot);
            var raw = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(
                new Saved(token, nickname)));
            if (OperatingSystem.IsWindows())
            {
                raw = ProtectedData.Protect(raw, null, DataProtectionScope.CurrentUser);
                File.WriteAllBytes(FilePath, raw);
            }
            else
            {
                // UnixCreateMode applies only when the file is newly created.
                using var file = new FileStream(FilePath, new FileStreamOptions
                {
                    Mode = FileMode.Create,
                    Access = FileAccess.Write,
                    UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite
                });
                file.Write(raw);
            }
        }
        catch (Exception) { }
    }

    public static void Forget()
    {
        Token = string.Empty;
        Nickname = string.Empty;
        DeleteFile();
    }

    private static void DeleteFile()
    {
        try
        {
            File.Delete(FilePath);
        }
        catch (Exception) { }
    }

    private sealed record Saved(string Token, string Nickname);
}
