namespace AldeNia.Shared.Protocol
{
    /// <summary>
    /// Stabilní kódy důvodů odmítnutí přihlášení.
    /// Textová odpověď se může lokalizovat/měnit, proto klienti netestují pevné
    /// texty, ale právě kód, který dodá server.
    /// </summary>
    public static class AuthErrorCodes
    {
        /// <summary>Příliš mnoho pokusů.</summary>
        public const string RateLimited = "rate_limited";
        /// <summary>Server je v údržbě.</summary>
        public const string Maintenance = "maintenance";
        /// <summary>Údržba pro registrované účty.</summary>
        public const string MaintenanceRegistered = "maintenance_registered";
        /// <summary>Klient je starší než povinná minimální verze.</summary>
        public const string UpdateRequired = "update_required";
        /// <summary>Platnost přihlašovacího tokenu vypršela.</summary>
        public const string TokenExpired = "token_expired";
        /// <summary>Účet je zablokován.</summary>
        public const string Banned = "banned";
        /// <summary>Účet je smazaný.</summary>
        public const string AccountDeleted = "account_deleted";
        /// <summary>Účet už je připojený jinde.</summary>
        public const string AlreadyConnected = "already_connected";
        /// <summary>Platnost Discord ticketu vypršela.</summary>
        public const string DiscordTicketExpired = "discord_ticket_expired";
        /// <summary>Účet není s Discordem propojený.</summary>
        public const string DiscordNotLinked = "discord_not_linked";
        /// <summary>Discordový účet už je propojený s jiným účtem.</summary>
        public const string DiscordAlreadyLinked = "discord_already_linked";
        /// <summary>Účet se smí přihlásit jen přes Discord.</summary>
        public const string DiscordOnly = "discord_only";
        /// <summary>Registrace jsou na serveru dočasně zavřené.</summary>
        public const string RegistrationClosed = "registration_closed";
        /// <summary>Platnost ticketu z launcheru vypršela.</summary>
        public const string LaunchTicketExpired = "launch_ticket_expired";
        /// <summary>Přihlášení je povolené jen přes launcher.</summary>
        public const string LauncherOnly = "launcher_only";
        /// <summary>Zvolený nick je obsazený.</summary>
        public const string NickTaken = "nick_taken";
        /// <summary>Předaný nick nesplňuje pravidla.</summary>
        public const string NickInvalid = "nick_invalid";
        /// <summary>Nick neexistuje nebo je heslo špatně.</summary>
        public const string InvalidCredentials = "invalid_credentials";
        /// <summary>Špatné heslo.</summary>
        public const string WrongPassword = "wrong_password";
        /// <summary>Je nutné odsouhlasit aktualizované podmínky.</summary>
        public const string TermsUpdateRequired = "terms_update_required";
        /// <summary>Souhlas s podmínkami nedoběhl včas.</summary>
        public const string TermsTimeout = "terms_timeout";
        /// <summary>Discord byl odpojen.</summary>
        public const string DiscordUnlinked = "discord_unlinked";
        /// <summary>Discord nelze odpojit.</summary>
        public const string DiscordCannotUnlink = "discord_cannot_unlink";


        /// <summary>
        /// Konečná odmítnutí (vypršený token, ban, smazaný účet), u kterých opakování nepomůže.
        /// </summary>
        public static bool IsDefinitiveRejection(string code)
        {
            // Only these three codes count as final. Every other code, including rate limiting and
            // maintenance, is treated as one where a later retry may succeed.
            return code == TokenExpired || code == Banned || code == AccountDeleted;
        }
    }
}
