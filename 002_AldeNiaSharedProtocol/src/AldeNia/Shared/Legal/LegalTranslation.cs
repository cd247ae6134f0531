namespace AldeNia.Shared.Legal
{
    /// <summary>One translation of the terms; the Czech text in LegalTexts stays the binding one.</summary>
    internal sealed class LegalTranslation
    {
        public LegalTranslation(string heading, string versionFormat, string changeNotice, string consent,
            (string, string)[] paragraphs)
        {
            Title = heading;
            VersionLine = versionFormat;
            ChangeSummary = changeNotice;
            RegistrationConsent = consent;
            Sections = paragraphs;
        }

        public string Title { get; }
        /// <summary>Composite format: {0} the version, {1} the effective date.</summary>
        public string VersionLine { get; }
        public string ChangeSummary { get; }
        public string RegistrationConsent { get; }
        public (string Heading, string Body)[] Sections { get; }
    }
}
