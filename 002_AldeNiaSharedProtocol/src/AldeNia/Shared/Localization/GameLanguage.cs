namespace AldeNia.Shared.Localization;

/// <summary>The languages of the game and the launcher, as two-letter codes.</summary>
public static class GameLanguage
{
    /// <summary>In the order that every LocText takes its texts.</summary>
    public static readonly string[] All = { "cs", "en", "de", "pl", "es", "fr", "tr" };

    private static readonly string[] NativeNames = { "Čeština", "English", "Deutsch", "Polski", "Español", "Français", "Türkçe" };
    private static readonly string[] Flags = { "CZ", "GB", "DE", "PL", "ES", "FR", "TR" };

    public static bool IsKnown(string code) => Array.IndexOf(All, code) >= 0;

    /// <summary>
    /// A locale such as "en_US.UTF-8", "cs-CZ" or "de" to its game language; anything else is English.
    /// </summary>
    public static string Normalize(string code)
    {
        string language = (code ?? string.Empty).Split('_', '-', '.')[0].Trim().ToLowerInvariant();
        return IsKnown(language) ? language : "en";
    }

    public static string NativeName(string code) => NativeNames[Array.IndexOf(All, Normalize(code))];

    /// <summary>The flag asset of a language; an unknown code gets the European one.</summary>
    public static string FlagLabel(string code) => IsKnown(code) ? Flags[Array.IndexOf(All, code)] : "EU";
}
