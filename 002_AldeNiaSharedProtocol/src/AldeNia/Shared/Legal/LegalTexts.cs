/*
 * Serves the game's licence and privacy terms as Czech constants plus optional translations, with
 * the language chosen per call. Each language-aware accessor goes through Find, which returns a
 * translation only for a listed non-Czech code whose section count matches the Czech Sections
 * array. Otherwise the Czech text is used. ToPlainText builds one string from the title, the
 * version line and every section, and uppercases the headings.
 */
using System.Collections.Generic;

namespace AldeNia.Shared.Legal
{
    /// <summary>
    /// Licenční podmínky a ZOOÚ pro AldeNia.
    /// </summary>
    public static partial class LegalTexts
    {
        /// <summary>
        /// These are compile-time constants. OperatorEmail is joined into the Czech registration
        /// consent, and Version and EffectiveDate feed the version line of both plain-text outputs.
        /// </summary>
        public const string OperatorName = "Jana Příkladová (Example Studio)";
        public const string OperatorEmail = "provozovatel@mail.example";
        public const string DiscordInvite = "discord.gg/example";
        public const string EffectiveDate = "17. 11. 2026";
        // Minimální věk pro založení účtu.
        public const int MinimumAge = 13;

        /// <summary>Verze podmínek.</summary>
        public const string Version = "2026-11-17.1";
        // Rychlý přehled změn v poslední revizi pro hráče.
        public const string ChangeSummary = "AldeNia je nyní OPEN BETA otevřená všem. Přihlášení je jen přes Discord a podmínkou účasti je členství na našem Discord serveru - při odchodu se přístup do hry automaticky pozastaví a po návratu obnoví. Doplnili jsme jazyk hry a roli Player s vlajkou tvé země na našem Discord serveru, kontaktní místo podle nařízení o digitálních službách (DSA) a překlady podmínek do dalších jazyků (závazná je česká verze). Úpravy bodů 3, 7, 10 a 12.";

        // Krátký souhlas při registraci (potvrzuje, že hráč má alespoň 13 let).
        // Celé znění je v NASTAVENÍ > ÚČET.
        public const string RegistrationConsent =
            "Hra je dostupná jen od 13 let. Registrací potvrzuješ, že je ti alespoň 13 let - mladším hráčům účet nelze založit ani se souhlasem rodičů. Je-li ti 13-17 let, dej o hře vědět rodičům.\n\n" +
            "Ukládáme: přezdívku, herní postup (pozice, staty, XP, kredity) a u Discordu tvé Discord ID a zobrazované jméno (povinné - přihlášení je jen přes Discord). Bot ti na našem Discord serveru nastaví přezdívku podle herního nicku, roli s ikonou hodnosti, roli Player a vlajku tvé země. Žádný e-mail ani platební údaje nesbíráme.\n\n" +
            "Server běží v EU (Německo). Hra je ve fázi OPEN BETA (raný vývoj) - data mohou být upravena. O smazání účtu si můžeš kdykoli napsat na Discordu nebo na " + OperatorEmail + ". Celé podmínky najdeš ve hře v NASTAVENÍ > ÚČET.";

        // Překlady podmínek (název, verzovací řádek s {0}/{1}, shrnutí změn, souhlas při
        // registraci a sekce). Závazná je česká verze.
        static Dictionary<string, LegalTranslation> translations;
        /// <summary>
        /// Built on first access with ??= and reused afterwards. The keys are the language codes
        /// callers pass to the *For methods, so "cs" or any unlisted code falls back to Czech.
        /// </summary>
        static Dictionary<string, LegalTranslation> Translations => translations ??= new Dictionary<string, LegalTranslation>
        {
            ["en"] = English, ["de"] = German, ["pl"] = Polish, ["es"] = Spanish, ["fr"] = French, ["tr"] = Turkish
        };

        // Překlad pro daný jazyk; překlad s jiným počtem sekcí než česká verze se nepoužije
        // (vrací se čeština).
        static LegalTranslation Find(string language) =>
            language != null && language != "cs" && Translations.TryGetValue(language, out var lt)
            && lt.Sections.Length == Sections.Length ? lt : null;

        /// <summary>
        /// Returns the translated sections or, when Find yields null, the Czech array. For example,
        /// "de" whose translation has a different number of sections than Sections gets the Czech
        /// sections.
        /// </summary>
        public static (string Heading, string Body)[] SectionsFor(string language) =>
            Find(language)?.Sections ?? Sections;

        /// <summary>
        /// Uses the same fallback as SectionsFor, and ?? also substitutes the Czech summary if a
        /// matching translation has a null ChangeSummary.
        /// </summary>
        public static string ChangeSummaryFor(string language) =>
            Find(language)?.ChangeSummary ?? ChangeSummary;

        public static string RegistrationConsentFor(string language) =>
            Find(language)?.RegistrationConsent ?? RegistrationConsent;

        /// <summary>
        /// Without a usable translation this delegates to the Czech overload, so the title, version
        /// line and sections always come from one language.
        /// </summary>
        public static string ToPlainText(string language)
        {
            var lt = Find(language);
            if (lt is null) return ToPlainText();
            var sb = new System.Text.StringBuilder(lt.Title).Append('\n');
            // VersionLine is a format string whose {0} receives Version and {1} EffectiveDate, so
            // each language can place its own wording around them.
            sb.Append(string.Format(lt.VersionLine, Version, EffectiveDate)).Append("\n\n");
            foreach (var (heading, body) in lt.Sections)
            {
                // A section with a null or empty heading adds only its body. Headings are
                // uppercased with the invariant culture, so the result does not depend on the
                // current culture.
                if (!string.IsNullOrEmpty(heading)) sb.Append(heading.ToUpperInvariant()).Append("\n\n");
                sb.Append(body).Append("\n\n");
            }
            // Removes the blank lines left after the last section's body.
            return sb.ToString().TrimEnd();
        }

        /// <summary>Plaintext kopie podmínek v češtině.</summary>
        public static string ToPlainText()
        {
            // Mirrors the translated overload, but the title and the version wording are fixed
            // Czech text rather than taken from a translation.
            var sb = new System.Text.StringBuilder("LICENČNÍ PODMÍNKY A ZÁSADY OCHRANY OSOBNÍCH ÚDAJŮ – ALDENIA\n");
            sb.Append("Verze ").Append(Version).Append(", účinnost od ").Append(EffectiveDate).Append("\n\n");
            foreach (var (heading, body) in Sections)
            {
                if (!string.IsNullOrEmpty(heading)) sb.Append(heading.ToUpperInvariant()).Append("\n\n");
                sb.Append(body).Append("\n\n");
            }
            return sb.ToString().TrimEnd();
        }
    }
}
