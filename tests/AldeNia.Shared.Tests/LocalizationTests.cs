/*
 * Checks how localized texts pick their language and how locale strings become language codes,
 * putting LocText.Current back after changing it.
 */
using AldeNia.Shared.Localization;

namespace AldeNia.Shared.Tests;

/// <summary>LocText and GameLanguage. The only class that touches LocText.Current, and it always restores it.</summary>
public class LocalizationTests
{
    /// <summary>
    /// The order is cs, en, de, pl, es, fr, tr, as the "cs" and "tr" cases show.
    /// </summary>
    private static readonly LocText Sample = new("cs {0}{1}", "en {0}{1}", "de {0}{1}", "pl {0}{1}", "es {0}{1}", "fr {0}{1}", "tr {0}{1}");

    /// <summary>
    /// Unlike the legal texts, an unknown or null code falls back to English.
    /// </summary>
    [Theory]
    [InlineData("cs", "cs {0}{1}")]
    [InlineData("tr", "tr {0}{1}")]
    [InlineData("xx", "en {0}{1}")]
    [InlineData(null, "en {0}{1}")]
    public void InPicksTheLanguageOrEnglish(string? code, string expected) => Assert.Equal(expected, Sample.In(code));

    [Fact]
    public void ToStringAndFormatFollowCurrent()
    {
        string saved = LocText.Current;
        try
        {
            LocText.Current = "pl";
            Assert.Equal("pl {0}{1}", Sample.ToString());
            // Format fills the placeholders of the current language's text: "pl {0}{1}" with "A"
            // and 7 gives "pl A7".
            Assert.Equal("pl A7", Sample.Format("A", 7));
            LocText.Current = "de";
            Assert.Equal("de {0}{1}", $"{Sample}");
        }
        finally
        {
            LocText.Current = saved;
        }
    }

    /// <summary>
    /// Region, encoding and case are ignored; empty, null and unsupported locales give "en".
    /// </summary>
    [Theory]
    [InlineData("en_US.UTF-8", "en")]
    [InlineData("cs-CZ", "cs")]
    [InlineData("DE", "de")]
    [InlineData("", "en")]
    [InlineData(null, "en")]
    [InlineData("zh-CN", "en")]
    public void NormalizeLocale(string? locale, string expected) => Assert.Equal(expected, GameLanguage.Normalize(locale));

    /// <summary>
    /// Unknown codes get the EU label.
    /// </summary>
    [Theory]
    [InlineData("cs", "CZ")]
    [InlineData("en", "GB")]
    [InlineData("xx", "EU")]
    public void FlagLabel(string code, string expected) => Assert.Equal(expected, GameLanguage.FlagLabel(code));
}
