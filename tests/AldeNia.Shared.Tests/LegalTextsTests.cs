/*
 * Checks that the legal texts are fully translated into each language and laid out the same way in
 * plain text, and that other codes get the Czech texts.
 */
using AldeNia.Shared.Legal;

namespace AldeNia.Shared.Tests;

public class LegalTextsTests
{
    [Theory]
    [InlineData("en", "END USER LICENCE AGREEMENT")]
    [InlineData("de", "ENDNUTZER-LIZENZVERTRAG")]
    [InlineData("pl", "UMOWA LICENCYJNA")]
    [InlineData("es", "CONTRATO DE LICENCIA")]
    [InlineData("fr", "CONTRAT DE LICENCE")]
    [InlineData("tr", "SON KULLANICI")]
    public void TranslationIsCompleteAndUsed(string language, string titleStart)
    {
        var sections = LegalTexts.SectionsFor(language);
        // A translation has one section per Czech section, so none is missing.
        Assert.Equal(LegalTexts.Sections.Length, sections.Length);
        Assert.Null(sections[0].Heading);
        // A body unlike the Czech intro shows the translation itself is returned, not a copy of
        // Czech.
        Assert.NotEqual(LegalTexts.Sections[0].Text, sections[0].Body);

        string text = LegalTexts.ToPlainText(language);
        string[] lines = text.Split('\n');
        Assert.StartsWith(titleStart, lines[0]);
        Assert.EndsWith("ALDENIA", lines[0]);
        Assert.Contains(LegalTexts.Version, lines[1]);
        Assert.Contains(LegalTexts.EffectiveDate, lines[1]);
        Assert.Equal("", lines[2]);
        Assert.Contains("\n\n" + sections[1].Heading.ToUpperInvariant() + "\n\n", text);
        Assert.Equal(text.TrimEnd(), text);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("cs")]
    [InlineData("xx")]
    [InlineData("EN")]
    public void OtherCodesFallBackToCzech(string? language)
    {
        // Assert.Same requires the very Czech array itself; "EN" falls back too, so codes are
        // matched case-sensitively.
        Assert.Same(LegalTexts.Sections, LegalTexts.SectionsFor(language));
        Assert.Equal(LegalTexts.ToPlainText(), LegalTexts.ToPlainText(language));
        Assert.Equal(LegalTexts.ChangeSummary, LegalTexts.ChangeSummaryFor(language));
        Assert.Equal(LegalTexts.RegistrationConsent, LegalTexts.RegistrationConsentFor(language));
    }

    [Fact]
    public void CzechPlainTextHasVersionLineAndNoIntroHeading()
    {
        string[] lines = LegalTexts.ToPlainText().Split('\n');
        Assert.Equal($"Verze {LegalTexts.Version}, účinnost od {LegalTexts.EffectiveDate}", lines[1]);
        // The intro has no heading, so its first line follows the blank line directly.
        Assert.Equal(LegalTexts.Sections[0].Text.Split('\n')[0], lines[3]);
    }

    [Fact]
    public void EnglishSummaryAndConsentAreTranslated()
    {
        Assert.NotEqual(LegalTexts.ChangeSummary, LegalTexts.ChangeSummaryFor("en"));
        Assert.NotEqual(LegalTexts.RegistrationConsent, LegalTexts.RegistrationConsentFor("en"));
    }
}
