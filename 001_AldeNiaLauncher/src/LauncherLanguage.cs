/*
 * Picks the launcher's UI language, stores it in language.txt under the data root, and holds the
 * active tag in LocText.Current. Load prefers a saved tag that GameLanguage recognises and
 * otherwise normalises the operating system locale. Set normalises the tag, saves it, and raises
 * Changed only when the active language actually differs.
 */
using System.Runtime.InteropServices;
using AldeNia.Shared.Localization;

namespace AldeNia.Launcher;

internal static class LauncherLanguage
{
    public const string EnvLanguage = "ALDENIA_LANGUAGE";
    public const string EnvLanguageFile = "ALDENIA_LANGUAGE_FILE";

    public static string FilePath => Path.Combine(LauncherPaths.DataRoot, "language.txt");
    public static string Current => LocText.Current;
    public static event Action? Changed;

    /// <summary>Loads the saved language (or the system locale). Returns whether it changed.</summary>
    public static bool Load()
    {
        string language = "en";
        try
        {
            string stored = File.Exists(FilePath) ? File.ReadAllText(FilePath).Trim() : string.Empty;
            // A missing file or an unknown tag such as "xx" falls through to the system locale.
            language = GameLanguage.IsKnown(stored) ? stored : GameLanguage.Normalize(SystemLanguageCode());
        }
        catch (Exception)
        {
            language = GameLanguage.Normalize(SystemLanguageCode());
        }
        // Compared before assignment so that callers learn whether reloading changed the text.
        bool changed = language != LocText.Current;
        LocText.Current = language;
        return changed;
    }

    /// <summary>Persists the language and notifies listeners.</summary>
    public static void Set(string language)
    {
        language = GameLanguage.Normalize(language);
        try
        {
            Directory.CreateDirectory(LauncherPaths.DataRoot);
            // Write failures are ignored, so the new language still applies in memory even when it
            // cannot be saved.
            File.WriteAllText(FilePath, language);
        }
        catch (Exception)
        {
        }

        // The file is rewritten even when the tag is unchanged, but listeners are notified only on
        // a real change.
        if (language == LocText.Current) return;
        LocText.Current = language;
        Changed?.Invoke();
    }

    /// <summary>Returns the system locale as a BCP-47 tag like "zh-CN" / "ja".</summary>
    private static string SystemLanguageCode()
    {
        try
        {
            if (OperatingSystem.IsWindows())
            {
                // 85 characters is the Windows maximum locale name length.
                char[] buffer = new char[85];
                int count = GetUserDefaultLocaleName(buffer, buffer.Length);
                // The returned count includes the terminating null, so "ja-JP" gives 6 and five
                // characters are kept.
                return count > 1 ? new string(buffer, 0, count - 1) : string.Empty;
            }
            // LC_ALL takes priority over LANG, and values such as "en_US.UTF-8" are passed on raw
            // for GameLanguage.Normalize to interpret.
            string value = Environment.GetEnvironmentVariable("LC_ALL")
                ?? Environment.GetEnvironmentVariable("LANG")
                ?? string.Empty;
            if (value.Length == 0 && OperatingSystem.IsMacOS())
            {
                System.Diagnostics.ProcessStartInfo info = new("/usr/bin/defaults", "read -g AppleLanguages")
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                };
                using System.Diagnostics.Process? process = System.Diagnostics.Process.Start(info);
                string output = process?.StandardOutput.ReadToEnd() ?? string.Empty;
                process?.WaitForExit(2000);
                int quote = output.IndexOf('"');
                // Takes the first quoted entry of the printed array, so the output ( "zh-Hans-CN",
                // en ) yields "zh-Hans-CN". Without quotes, only the surrounding brackets, spaces
                // and newlines are trimmed.
                value = quote >= 0 ? output[(quote + 1)..].Split('"')[0] : output.Trim('(', ')', ' ', '\n');
            }
            return value;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetUserDefaultLocaleName([Out] char[] lpLocaleName, int cchLocaleName);
}
