namespace AldeNia.Shared.Localization;

/// <summary>
/// One text in every game language, given in the order cs, en, de, pl, es, fr, tr (GameLanguage.All).
/// </summary>
public sealed class LocText
{
    /// <summary>The language code that ToString answers in.</summary>
    public static string Current { get; set; } = "en";

    private readonly string[] texts;

    public LocText(string cs, string en, string de, string pl, string es, string fr, string tr)
    {
        texts = new[] { cs, en, de, pl, es, fr, tr };
    }

    /// <summary>The text in the given language; a null or unknown code gives the English one.</summary>
    public string In(string language)
    {
        int index = Array.IndexOf(GameLanguage.All, language);
        return texts[index < 0 ? 1 : index];
    }

    public string Format(params object[] args) => string.Format(ToString(), args);

    public override string ToString() => In(Current);
}
