/*
 * Holds the launcher's user-facing texts as LocText values, one per field, each created through
 * the private helper L, which passes seven translations to the LocText constructor in a fixed
 * order. The fields are static readonly, so each is built once when the type is initialized and
 * the same instance is shared by every reader. Several entries are fragments meant to be joined to
 * other text. They start or end with a space or a separator, or they carry {0} and {1} slots, so
 * every translation of such an entry has to keep the same spacing and slots. The class stores
 * wording only. Limits quoted in the texts, such as nick length or password minimum, are not
 * enforced by anything here.
 */
namespace AldeNia.Launcher;

/// <summary>
/// Překlady textů launcheru. Čeština, angličtina, němčina, polština, španělština, francouzština a turečtina.
/// </summary>
internal static class T
{
    /// <summary>
    /// Each field below names its arguments (cs:, en:, ...), so reordering them at a call site
    /// changes nothing. This helper then passes them positionally into the target-typed new, so
    /// this is the one place where the order has to agree with LocText's constructor. Swapping two
    /// arguments here would swap those two languages in every field at once. No parameter has a
    /// default, so adding a language means adding a parameter here and an argument to every field,
    /// and a field that misses one will not compile.
    /// </summary>
    private static AldeNia.Shared.Localization.LocText L(string cs, string en, string de, string pl, string es, string fr, string tr)
        => new(cs, en, de, pl, es, fr, tr);

    // nastavení
    public static readonly AldeNia.Shared.Localization.LocText Music = L(cs: "Hudba", en: "Music", de: "Musik", pl: "Muzyka", es: "Música", fr: "Musique", tr: "Müzik");
    /// <summary>
    /// Each translation is the word for "language" in that language. The names of the seven
    /// languages themselves are not entries of this class.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText Language = L(cs: "Jazyk", en: "Language", de: "Sprache", pl: "Język", es: "Idioma", fr: "Langue", tr: "Dil");

    // instalace
    public static readonly AldeNia.Shared.Localization.LocText TermsTitle = L(cs: "LICENČNÍ PODMÍNKY A OCHRANA OSOBNÍCH ÚDAJŮ", en: "LICENCE AGREEMENT AND PRIVACY NOTICE", de: "LIZENZVERTRAG UND DATENSCHUTZ", pl: "UMOWA LICENCYJNA I PRYWATNOŚĆ", es: "LICENCIA Y PRIVACIDAD", fr: "LICENCE ET CONFIDENTIALITÉ", tr: "LİSANS SÖZLEŞMESİ VE GİZLİLİK");
    /// <summary>
    /// One sentence joins three statements: an age of at least 13, having read the licence, and
    /// agreeing to it. Czech "přečetl(a)" and Polish "przeczytałem/przeczytałam" carry both gender
    /// forms, because the speaker's gender is unknown. The same age also appears in
    /// AcceptRegistration, so changing it means editing both entries in all seven languages.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText AcceptEula = L(cs: "Je mi alespoň 13 let, přečetl(a) jsem si licenční podmínky a souhlasím s nimi.", en: "I am at least 13 years old, I have read the licence agreement and I agree to it.", de: "Ich bin mindestens 13 Jahre alt, habe den Lizenzvertrag gelesen und stimme ihm zu.", pl: "Mam co najmniej 13 lat, przeczytałem/przeczytałam umowę licencyjną i ją akceptuję.", es: "Tengo al menos 13 años, he leído el contrato de licencia y lo acepto.", fr: "J'ai au moins 13 ans, j'ai lu le contrat de licence et je l'accepte.", tr: "En az 13 yaşındayım, lisans sözleşmesini okudum ve kabul ediyorum.");
    public static readonly AldeNia.Shared.Localization.LocText AcceptPrivacy = L(cs: "Beru na vědomí zásady ochrany osobních údajů (GDPR).", en: "I acknowledge the privacy notice (GDPR).", de: "Ich nehme die Datenschutzhinweise (DSGVO) zur Kenntnis.", pl: "Przyjmuję do wiadomości zasady ochrony danych osobowych (RODO).", es: "He leído el aviso de privacidad (RGPD).", fr: "Je prends connaissance de la politique de confidentialité (RGPD).", tr: "Gizlilik bildirimini (GDPR) okudum ve anladım.");
    /// <summary>
    /// A label ending in a colon. In French a space comes before the colon ("Dossier du jeu :"), as
    /// in the other French labels here that end in a colon, such as DiscordNickLabel and
    /// InstallFailed.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText GameFolder = L(cs: "Složka hry:", en: "Game folder:", de: "Spielordner:", pl: "Folder gry:", es: "Carpeta del juego:", fr: "Dossier du jeu :", tr: "Oyun klasörü:");
    /// <summary>
    /// Uses the single ellipsis character "…", while progress lines such as DownloadingLauncher use
    /// three dots "...". Both forms occur in this class, so a text search has to try both.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText Change = L(cs: "ZMĚNIT…", en: "CHANGE…", de: "ÄNDERN…", pl: "ZMIEŃ…", es: "CAMBIAR…", fr: "MODIFIER…", tr: "DEĞİŞTİR…");
    public static readonly AldeNia.Shared.Localization.LocText DesktopShortcut = L(cs: "Vytvořit zástupce na ploše", en: "Create a desktop shortcut", de: "Desktop-Verknüpfung erstellen", pl: "Utwórz skrót na pulpicie", es: "Crear acceso directo en el escritorio", fr: "Créer un raccourci sur le bureau", tr: "Masaüstü kısayolu oluştur");
    public static readonly AldeNia.Shared.Localization.LocText Install = L(cs: "INSTALOVAT", en: "INSTALL", de: "INSTALLIEREN", pl: "ZAINSTALUJ", es: "INSTALAR", fr: "INSTALLER", tr: "YÜKLE");
    public static readonly AldeNia.Shared.Localization.LocText Continue = L(cs: "POKRAČOVAT", en: "CONTINUE", de: "WEITER", pl: "DALEJ", es: "CONTINUAR", fr: "CONTINUER", tr: "DEVAM");
    /// <summary>
    /// Every language addresses the player informally: Czech "Vyber", German "Wähle", French
    /// "Choisis", Spanish "Elige". The other entries keep the same register, and new texts should
    /// too.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText ChooseInstallDir = L(cs: "Vyber, kam se má hra nainstalovat.", en: "Choose where to install the game.", de: "Wähle, wo das Spiel installiert werden soll.", pl: "Wybierz, gdzie zainstalować grę.", es: "Elige dónde instalar el juego.", fr: "Choisis où installer le jeu.", tr: "Oyunun nereye kurulacağını seç.");
    /// <summary>
    /// Ends with a trailing space in every translation. Appending text X directly gives "... to
    /// keep playing. X". Dropping the space in one language would run the two sentences together in
    /// that language only. The Spanish version uses a semicolon where the others use " - ".
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText TermsChanged = L(cs: "Podmínky se změnily - pro další hraní je prosím přijmi. ", en: "The terms have changed - please accept them to keep playing. ", de: "Die Bedingungen haben sich geändert - bitte akzeptiere sie, um weiterzuspielen. ", pl: "Warunki się zmieniły - zaakceptuj je, aby grać dalej. ", es: "Las condiciones han cambiado; acéptalas para seguir jugando. ", fr: "Les conditions ont changé - accepte-les pour continuer à jouer. ", tr: "Koşullar değişti - oynamaya devam etmek için lütfen kabul et. ");
    /// <summary>
    /// Sentence case with no trailing punctuation, unlike the capitalised TermsTitle. The game name
    /// stays untranslated in every language.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText InstallFolderTitle = L(cs: "Kam nainstalovat AldeNia", en: "Where to install AldeNia", de: "Wohin AldeNia installieren", pl: "Gdzie zainstalować AldeNia", es: "Dónde instalar AldeNia", fr: "Où installer AldeNia", tr: "AldeNia nereye kurulsun");
    /// <summary>
    /// Tells the player the path can be typed by hand. EnterFullPath holds the matching request for
    /// a complete path. The two are independent strings, so if the fallback changes, both have to
    /// be reworded together.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText FolderPickerFailed = L(cs: "Výběr složky se nepodařilo otevřít - cestu můžeš napsat ručně.", en: "The folder picker could not be opened - you can type the path by hand.", de: "Die Ordnerauswahl ließ sich nicht öffnen - du kannst den Pfad von Hand eingeben.", pl: "Nie udało się otworzyć wyboru folderu - możesz wpisać ścieżkę ręcznie.", es: "No se pudo abrir el selector de carpetas; puedes escribir la ruta a mano.", fr: "Impossible d'ouvrir le sélecteur de dossier - tu peux saisir le chemin à la main.", tr: "Klasör seçici açılamadı - yolu elle yazabilirsin.");
    /// <summary>
    /// A progress line in sentence case ending in three plain dots, the same pattern as LoggingIn
    /// and CreatingAccount.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DownloadingLauncher = L(cs: "Stahuji launcher...", en: "Downloading the launcher...", de: "Lade den Launcher herunter...", pl: "Pobieram launcher...", es: "Descargando el launcher...", fr: "Téléchargement du launcher...", tr: "Başlatıcı indiriliyor...");
    /// <summary>
    /// Ends with ": " (French " : "), so a reason appended after it reads, for example,
    /// "Installation failed: disk full". The trailing space belongs to every translation and must
    /// stay for the join to read correctly.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText InstallFailed = L(cs: "Instalace se nezdařila: ", en: "Installation failed: ", de: "Installation fehlgeschlagen: ", pl: "Instalacja nie powiodła się: ", es: "La instalación ha fallado: ", fr: "L'installation a échoué : ", tr: "Kurulum başarısız: ");

    // odinstalace
    public static readonly AldeNia.Shared.Localization.LocText UninstallQuestion = L(cs: "ODINSTALOVAT ALDENIA?", en: "UNINSTALL ALDENIA?", de: "ALDENIA DEINSTALLIEREN?", pl: "ODINSTALOWAĆ ALDENIA?", es: "¿DESINSTALAR ALDENIA?", fr: "DÉSINSTALLER ALDENIA ?", tr: "ALDENIA KALDIRILSIN MI?");
    /// <summary>
    /// Says the server-side account is kept, so it talks only about local files. No entry here
    /// lists which folders are removed.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText UninstallInfo = L(cs: "Smaže se launcher i herní soubory. Tvůj herní účet na serveru zůstane.", en: "The launcher and the game files will be deleted. Your game account on the server stays.", de: "Launcher und Spieldateien werden gelöscht. Dein Spielkonto auf dem Server bleibt.", pl: "Launcher i pliki gry zostaną usunięte. Twoje konto na serwerze zostanie.", es: "Se borrarán el launcher y los archivos del juego. Tu cuenta en el servidor se mantiene.", fr: "Le launcher et les fichiers du jeu seront supprimés. Ton compte sur le serveur reste.", tr: "Başlatıcı ve oyun dosyaları silinecek. Sunucudaki oyun hesabın kalır.");
    /// <summary>
    /// The sentence-case counterpart of CloseGamePlease, which says the same thing in capitals.
    /// They are separate entries, so a change of wording has to be made in both.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText CloseGameFirst = L(cs: "Nejdřív prosím zavři hru.", en: "Please close the game first.", de: "Bitte schließe zuerst das Spiel.", pl: "Najpierw zamknij grę.", es: "Primero cierra el juego.", fr: "Ferme d'abord le jeu.", tr: "Lütfen önce oyunu kapat.");
    /// <summary>
    /// The game name takes different grammatical gender by language. Czech and Polish treat AldeNia
    /// as feminine (ODINSTALOVÁNA, ODINSTALOWANA), while French treats it as masculine
    /// (DÉSINSTALLÉ). A rewording has to respect each language's agreement.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText Uninstalled = L(cs: "ALDENIA BYLA ODINSTALOVÁNA", en: "ALDENIA WAS UNINSTALLED", de: "ALDENIA WURDE DEINSTALLIERT", pl: "ALDENIA ZOSTAŁA ODINSTALOWANA", es: "ALDENIA SE HA DESINSTALADO", fr: "ALDENIA A ÉTÉ DÉSINSTALLÉ", tr: "ALDENIA KALDIRILDI");
    /// <summary>
    /// Czech "hrál(a)" carries both gender forms, like the other first- and second-person Czech
    /// texts that depend on the player's gender.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText ThanksForPlaying = L(cs: "Díky, že jsi hrál(a)!", en: "Thanks for playing!", de: "Danke fürs Spielen!", pl: "Dzięki za grę!", es: "¡Gracias por jugar!", fr: "Merci d'avoir joué !", tr: "Oynadığın için teşekkürler!");

    // volba frakce a registrace
    public static readonly AldeNia.Shared.Localization.LocText ChooseFactionTitle = L(cs: "VYBER SI FRAKCI", en: "CHOOSE YOUR FACTION", de: "WÄHLE DEINE FRAKTION", pl: "WYBIERZ FRAKCJĘ", es: "ELIGE TU FACCIÓN", fr: "CHOISIS TA FACTION", tr: "HİZBİNİ SEÇ");
    /// <summary>
    /// The menu path SETTINGS &gt; ACCOUNT is plain text written separately in each language. It
    /// does not refer to any other entry, so renaming a menu elsewhere will not update it.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText FactionChangeLater = L(cs: "Frakci můžeš později změnit v NASTAVENÍ > ÚČET.", en: "You can change your faction later in SETTINGS > ACCOUNT.", de: "Die Fraktion kannst du später unter EINSTELLUNGEN > KONTO ändern.", pl: "Frakcję możesz później zmienić w USTAWIENIA > KONTO.", es: "Puedes cambiar la facción más tarde en AJUSTES > CUENTA.", fr: "Tu pourras changer de faction plus tard dans PARAMÈTRES > COMPTE.", tr: "Hizbini daha sonra AYARLAR > HESAP'tan değiştirebilirsin.");
    /// <summary>
    /// A shorter heading than TermsTitle, which covers both the licence and privacy. This one names
    /// only data protection.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText PrivacyTitle = L(cs: "OCHRANA OSOBNÍCH ÚDAJŮ", en: "PRIVACY", de: "DATENSCHUTZ", pl: "OCHRONA DANYCH", es: "PRIVACIDAD", fr: "CONFIDENTIALITÉ", tr: "GİZLİLİK");
    /// <summary>
    /// A label ending in a colon; the French version has a space before it. Discord is a product
    /// name and stays unchanged in every translation.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DiscordNickLabel = L(cs: "Herní nick pro tvůj Discord účet:", en: "Game nick for your Discord account:", de: "Spielname für dein Discord-Konto:", pl: "Nick w grze dla twojego konta Discord:", es: "Nick del juego para tu cuenta de Discord:", fr: "Pseudo de jeu pour ton compte Discord :", tr: "Discord hesabın için oyun takma adı:");
    /// <summary>
    /// Follows the pattern "field - disabled (Discord only)", as PasswordDiscordOnly does. The
    /// German field name "Name" matches the Nick entry's German text, so the field wording stays
    /// consistent across the two.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText NickDisabled = L(cs: "Nick - deaktivováno (pouze přes Discord)", en: "Nick - disabled (Discord only)", de: "Name - deaktiviert (nur über Discord)", pl: "Nick - wyłączony (tylko przez Discord)", es: "Nick - desactivado (solo con Discord)", fr: "Pseudo - désactivé (Discord uniquement)", tr: "Takma ad - devre dışı (yalnızca Discord)");
    /// <summary>
    /// The same pattern as NickDisabled. Polish and Spanish change the participle to agree with the
    /// noun: "wyłączony"/"desactivado" for the nick and "wyłączone"/"desactivada" for the password.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText PasswordDiscordOnly = L(cs: "Heslo - deaktivováno (pouze přes Discord)", en: "Password - disabled (Discord only)", de: "Passwort - deaktiviert (nur über Discord)", pl: "Hasło - wyłączone (tylko przez Discord)", es: "Contraseña - desactivada (solo con Discord)", fr: "Mot de passe - désactivé (Discord uniquement)", tr: "Şifre - devre dışı (yalnızca Discord)");
    /// <summary>
    /// Writes the range with an en dash "3–14", where the other separators are plain hyphens. The
    /// same range appears in NickLengthRegister and the minimum in NickMin. All three are separate
    /// literals with no shared constant, so changing the rule means editing each of them in all
    /// seven languages.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText ChooseNick = L(cs: "Zvol si nick (3–14 znaků)", en: "Choose a nick (3–14 characters)", de: "Wähle einen Namen (3–14 Zeichen)", pl: "Wybierz nick (3–14 znaków)", es: "Elige un nick (3–14 caracteres)", fr: "Choisis un pseudo (3–14 caractères)", tr: "Bir takma ad seç (3–14 karakter)");
    /// <summary>
    /// Repeats the age of 13 from AcceptEula and adds consent to storing the data shown above the
    /// sentence. The phrase "above" assumes the data fields come before this text.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText AcceptRegistration = L(cs: "Je mi alespoň 13 let, souhlasím s podmínkami a uložením uvedených údajů a chci vytvořit účet.", en: "I am at least 13 years old, I agree to the terms and to storing the data above and I want to create an account.", de: "Ich bin mindestens 13 Jahre alt, stimme den Bedingungen und der Speicherung der genannten Daten zu und möchte ein Konto erstellen.", pl: "Mam co najmniej 13 lat, akceptuję warunki i zapisanie podanych danych i chcę założyć konto.", es: "Tengo al menos 13 años, acepto las condiciones y el almacenamiento de los datos indicados y quiero crear una cuenta.", fr: "J'ai au moins 13 ans, j'accepte les conditions et l'enregistrement des données ci-dessus et je veux créer un compte.", tr: "En az 13 yaşındayım, koşulları ve yukarıdaki verilerin saklanmasını kabul ediyorum ve hesap açmak istiyorum.");
    public static readonly AldeNia.Shared.Localization.LocText Back = L(cs: "ZPĚT", en: "BACK", de: "ZURÜCK", pl: "WSTECZ", es: "ATRÁS", fr: "RETOUR", tr: "GERİ");
    /// <summary>
    /// Capitalised button text. CreatingAccount is its progress counterpart in sentence case.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText CreateAccount = L(cs: "VYTVOŘIT ÚČET", en: "CREATE ACCOUNT", de: "KONTO ERSTELLEN", pl: "ZAŁÓŻ KONTO", es: "CREAR CUENTA", fr: "CRÉER LE COMPTE", tr: "HESAP OLUŞTUR");
    public static readonly AldeNia.Shared.Localization.LocText ChooseFactionButton = L(cs: "VYBER FRAKCI", en: "CHOOSE A FACTION", de: "FRAKTION WÄHLEN", pl: "WYBIERZ FRAKCJĘ", es: "ELIGE FACCIÓN", fr: "CHOISIS UNE FACTION", tr: "HİZİP SEÇ");
    /// <summary>
    /// A progress line ending in three plain dots, like LoggingIn.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText CreatingAccount = L(cs: "Vytvářím účet...", en: "Creating the account...", de: "Konto wird erstellt...", pl: "Zakładam konto...", es: "Creando la cuenta...", fr: "Création du compte...", tr: "Hesap oluşturuluyor...");
    /// <summary>
    /// {0} takes the Discord name. Where it sits differs by language: it comes first in Turkish and
    /// after "El Discord" in Spanish, so the name has to be inserted by formatting, not by
    /// appending. If the text is filled with string.Format, a literal brace in a translation must
    /// be doubled, and a translation missing {0} would silently drop the name. DiscordNoAccount is
    /// the same sentence without a slot.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DiscordNoAccountNamed = L(cs: "Discord {0} zatím nemá herní účet. Zvol si nick:", en: "Discord {0} has no game account yet. Choose a nick:", de: "Discord {0} hat noch kein Spielkonto. Wähle einen Namen:", pl: "Discord {0} nie ma jeszcze konta w grze. Wybierz nick:", es: "El Discord {0} aún no tiene cuenta de juego. Elige un nick:", fr: "Le Discord {0} n'a pas encore de compte de jeu. Choisis un pseudo :", tr: "{0} Discord hesabının henüz oyun hesabı yok. Bir takma ad seç:");
    /// <summary>
    /// The slot-free variant of DiscordNoAccountNamed. It can be used as it stands, with no
    /// formatting.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DiscordNoAccount = L(cs: "Tento Discord zatím nemá herní účet. Zvol si nick:", en: "This Discord has no game account yet. Choose a nick:", de: "Dieses Discord-Konto hat noch kein Spielkonto. Wähle einen Namen:", pl: "Ten Discord nie ma jeszcze konta w grze. Wybierz nick:", es: "Este Discord aún no tiene cuenta de juego. Elige un nick:", fr: "Ce Discord n'a pas encore de compte de jeu. Choisis un pseudo :", tr: "Bu Discord hesabının henüz oyun hesabı yok. Bir takma ad seç:");
    public static readonly AldeNia.Shared.Localization.LocText Logout = L(cs: "Odhlásit", en: "Log out", de: "Abmelden", pl: "Wyloguj", es: "Cerrar sesión", fr: "Déconnexion", tr: "Çıkış yap");
    /// <summary>
    /// RegisteredPilots and InGameNow are plain labels with no slot. Any number shown beside them
    /// is not part of these strings.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText RegisteredPilots = L(cs: "Registrovaní piloti", en: "Registered pilots", de: "Registrierte Piloten", pl: "Zarejestrowani piloci", es: "Pilotos registrados", fr: "Pilotes inscrits", tr: "Kayıtlı pilotlar");
    public static readonly AldeNia.Shared.Localization.LocText InGameNow = L(cs: "Právě ve hře", en: "In the game now", de: "Gerade im Spiel", pl: "Teraz w grze", es: "Jugando ahora", fr: "En jeu maintenant", tr: "Şu an oyunda");

    // přihlášení
    public static readonly AldeNia.Shared.Localization.LocText LoginTab = L(cs: "PŘIHLÁSIT", en: "LOG IN", de: "ANMELDEN", pl: "ZALOGUJ", es: "ENTRAR", fr: "CONNEXION", tr: "GİRİŞ");
    public static readonly AldeNia.Shared.Localization.LocText RegisterTab = L(cs: "REGISTROVAT", en: "REGISTER", de: "REGISTRIEREN", pl: "REJESTRACJA", es: "REGISTRO", fr: "INSCRIPTION", tr: "KAYIT");
    public static readonly AldeNia.Shared.Localization.LocText Nick = L(cs: "Nick", en: "Nick", de: "Name", pl: "Nick", es: "Nick", fr: "Pseudo", tr: "Takma ad");
    public static readonly AldeNia.Shared.Localization.LocText Password = L(cs: "Heslo", en: "Password", de: "Passwort", pl: "Hasło", es: "Contraseña", fr: "Mot de passe", tr: "Şifre");
    /// <summary>
    /// States the same minimum of 6 as PasswordShort. Both are independent literals and have to be
    /// changed together.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText PasswordMin = L(cs: "Heslo (min. 6 znaků)", en: "Password (min. 6 characters)", de: "Passwort (mind. 6 Zeichen)", pl: "Hasło (min. 6 znaków)", es: "Contraseña (mín. 6 caracteres)", fr: "Mot de passe (6 caractères min.)", tr: "Şifre (en az 6 karakter)");
    /// <summary>
    /// Spanish and French phrase this idiomatically ("Recordar sesión", "Se souvenir de moi")
    /// rather than literally, so the translations are not word-for-word copies of the English.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText RememberLogin = L(cs: "Zapamatovat přihlášení", en: "Remember login", de: "Anmeldung merken", pl: "Zapamiętaj logowanie", es: "Recordar sesión", fr: "Se souvenir de moi", tr: "Girişi hatırla");
    /// <summary>
    /// DiscordLogin and DiscordRegister differ only in the verb. Each language keeps the product
    /// name Discord unchanged.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DiscordLogin = L(cs: "Přihlásit přes Discord", en: "Log in with Discord", de: "Mit Discord anmelden", pl: "Zaloguj przez Discord", es: "Iniciar sesión con Discord", fr: "Se connecter avec Discord", tr: "Discord ile giriş yap");
    public static readonly AldeNia.Shared.Localization.LocText DiscordRegister = L(cs: "Registrovat přes Discord", en: "Register with Discord", de: "Mit Discord registrieren", pl: "Zarejestruj przez Discord", es: "Registrarse con Discord", fr: "S'inscrire avec Discord", tr: "Discord ile kayıt ol");
    /// <summary>
    /// The counterpart to DiscordFinishInBrowser, which points to "the button below". That wording
    /// assumes this cancel text sits underneath it.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DiscordCancel = L(cs: "Zrušit přihlášení přes Discord", en: "Cancel Discord login", de: "Discord-Anmeldung abbrechen", pl: "Anuluj logowanie przez Discord", es: "Cancelar inicio con Discord", fr: "Annuler la connexion Discord", tr: "Discord girişini iptal et");
    /// <summary>
    /// Refers to "the button below". The sentence itself has no link to DiscordCancel, so the
    /// relation exists only in the wording.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DiscordFinishInBrowser = L(cs: "Dokonči přihlášení v prohlížeči, nebo ho zruš tlačítkem níže.", en: "Finish logging in in your browser, or cancel it with the button below.", de: "Schließe die Anmeldung im Browser ab oder brich sie mit dem Knopf unten ab.", pl: "Dokończ logowanie w przeglądarce albo anuluj je przyciskiem poniżej.", es: "Termina el inicio de sesión en el navegador o cancélalo con el botón de abajo.", fr: "Termine la connexion dans ton navigateur, ou annule-la avec le bouton ci-dessous.", tr: "Girişi tarayıcıda tamamla ya da aşağıdaki düğmeyle iptal et.");
    /// <summary>
    /// Says both login and registration go only through Discord, matching NickDisabled and
    /// PasswordDiscordOnly, which mark the nick and password fields as unavailable.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DiscordOnlyHint = L(cs: "Přihlášení i registrace jsou jen přes Discord.", en: "Login and registration are only through Discord.", de: "Anmeldung und Registrierung nur über Discord.", pl: "Logowanie i rejestracja tylko przez Discord.", es: "Inicio de sesión y registro solo con Discord.", fr: "Connexion et inscription uniquement via Discord.", tr: "Giriş ve kayıt yalnızca Discord ile.");
    /// <summary>
    /// Uses sentence case with a comma joining two clauses. DiscordExpired is the Discord-specific
    /// variant and asks the player to try again rather than to log in.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText TokenExpired = L(cs: "Přihlášení vypršelo, přihlas se prosím znovu.", en: "Your login expired, please log in again.", de: "Deine Anmeldung ist abgelaufen, bitte melde dich erneut an.", pl: "Logowanie wygasło, zaloguj się ponownie.", es: "Tu sesión ha caducado, vuelve a iniciar sesión.", fr: "Ta connexion a expiré, reconnecte-toi.", tr: "Oturumunun süresi doldu, lütfen tekrar giriş yap.");
    public static readonly AldeNia.Shared.Localization.LocText LoggingIn = L(cs: "Přihlašuji...", en: "Logging in...", de: "Anmeldung läuft...", pl: "Loguję...", es: "Iniciando sesión...", fr: "Connexion...", tr: "Giriş yapılıyor...");
    /// <summary>
    /// The Discord variant of LoggingIn with the same three-dot ending. LoggingInTitle holds the
    /// capitalised form without dots.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText LoggingInDiscord = L(cs: "Přihlašuji přes Discord...", en: "Logging in with Discord...", de: "Anmeldung über Discord...", pl: "Loguję przez Discord...", es: "Iniciando sesión con Discord...", fr: "Connexion via Discord...", tr: "Discord ile giriş yapılıyor...");
    /// <summary>
    /// Gives the full range 3–14 with an en dash. NickMin gives only the minimum, so the two
    /// messages can state different bounds.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText NickLengthRegister = L(cs: "Nick musí mít 3–14 znaků.", en: "The nick must have 3–14 characters.", de: "Der Name muss 3–14 Zeichen haben.", pl: "Nick musi mieć 3–14 znaków.", es: "El nick debe tener 3–14 caracteres.", fr: "Le pseudo doit faire 3 à 14 caractères.", tr: "Takma ad 3–14 karakter olmalı.");
    /// <summary>
    /// Czech and Polish choose the plural noun by the number: "3 znaky"/"3 znaki" here, but "6
    /// znaků"/"6 znaków" in PasswordShort. Changing the number therefore also means changing the
    /// noun form in those two languages.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText NickMin = L(cs: "Nick min. 3 znaky.", en: "Nick at least 3 characters.", de: "Name mind. 3 Zeichen.", pl: "Nick min. 3 znaki.", es: "Nick mín. 3 caracteres.", fr: "Pseudo : 3 caractères min.", tr: "Takma ad en az 3 karakter.");
    /// <summary>
    /// Uses the genitive plural that Czech and Polish need after 6 ("znaků", "znaków"). The same
    /// minimum is in PasswordMin.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText PasswordShort = L(cs: "Heslo musí mít aspoň 6 znaků.", en: "The password must have at least 6 characters.", de: "Das Passwort muss mindestens 6 Zeichen haben.", pl: "Hasło musi mieć co najmniej 6 znaków.", es: "La contraseña debe tener al menos 6 caracteres.", fr: "Le mot de passe doit faire au moins 6 caractères.", tr: "Şifre en az 6 karakter olmalı.");
    /// <summary>
    /// A complete sentence ending in a period. Unlike CheckInternet, it has no leading space.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText PasswordWrong = L(cs: "Heslo není zadané správně.", en: "The password is not correct.", de: "Das Passwort ist nicht korrekt.", pl: "Hasło jest nieprawidłowe.", es: "La contraseña no es correcta.", fr: "Le mot de passe est incorrect.", tr: "Şifre doğru değil.");
    /// <summary>
    /// Starts with a space, so appending it directly after a sentence that ends in a period gives
    /// "Cannot connect to the game server. Check your internet connection.". CheckInternetLine is
    /// the same sentence without the space, for use on its own.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText CheckInternet = L(cs: " Zkontroluj připojení k internetu.", en: " Check your internet connection.", de: " Prüfe deine Internetverbindung.", pl: " Sprawdź połączenie z internetem.", es: " Comprueba tu conexión a internet.", fr: " Vérifie ta connexion internet.", tr: " İnternet bağlantını kontrol et.");
    /// <summary>
    /// Allows login but not play, while MaintenanceNoRegistration blocks registration. The two
    /// describe different permissions during the same maintenance state.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText MaintenanceLoginInfo = L(cs: "Probíhá údržba serveru. Přihlásit se můžeš, hrát půjde po jejím skončení.", en: "The server is under maintenance. You can log in, playing will be possible once it ends.", de: "Der Server wird gewartet. Anmelden kannst du dich, spielen geht nach dem Ende der Wartung.", pl: "Trwa konserwacja serwera. Możesz się zalogować, grać będzie można po jej zakończeniu.", es: "El servidor está en mantenimiento. Puedes iniciar sesión; podrás jugar cuando termine.", fr: "Le serveur est en maintenance. Tu peux te connecter, tu pourras jouer à la fin de la maintenance.", tr: "Sunucu bakımda. Giriş yapabilirsin, bakım bitince oynayabilirsin.");
    /// <summary>
    /// Says registration is unavailable and tells the player to retry after maintenance ends. No
    /// time is given, unlike MaintenanceEndAt, which carries one.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText MaintenanceNoRegistration = L(cs: "Probíhá údržba serveru - registrace teď nejde, zkus to po jejím skončení.", en: "The server is under maintenance - registration is not possible now, try again once it ends.", de: "Der Server wird gewartet - Registrierung ist gerade nicht möglich, versuche es danach.", pl: "Trwa konserwacja serwera - rejestracja nie jest teraz możliwa, spróbuj po jej zakończeniu.", es: "El servidor está en mantenimiento; ahora no es posible registrarse, inténtalo cuando termine.", fr: "Le serveur est en maintenance - l'inscription est impossible pour le moment, réessaie après.", tr: "Sunucu bakımda - şu an kayıt olunamıyor, bakım bitince tekrar dene.");

    // hlavní okno
    public static readonly AldeNia.Shared.Localization.LocText ServerOffline = L(cs: "Server je offline", en: "The server is offline", de: "Der Server ist offline", pl: "Serwer jest offline", es: "El servidor está desconectado", fr: "Le serveur est hors ligne", tr: "Sunucu çevrim dışı");
    /// <summary>
    /// The short status word. MaintenanceTitle holds the capitalised heading form, which in Czech,
    /// German, Polish and French is a longer phrase.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText Maintenance = L(cs: "Údržba", en: "Maintenance", de: "Wartung", pl: "Konserwacja", es: "Mantenimiento", fr: "Maintenance", tr: "Bakım");
    /// <summary>
    /// Identical in Czech, English, German and Polish. Each language still has its own argument,
    /// because L requires all seven.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText Online = L(cs: "Online", en: "Online", de: "Online", pl: "Online", es: "En línea", fr: "En ligne", tr: "Çevrim içi");
    public static readonly AldeNia.Shared.Localization.LocText Offline = L(cs: "Offline", en: "Offline", de: "Offline", pl: "Offline", es: "Desconectado", fr: "Hors ligne", tr: "Çevrim dışı");
    /// <summary>
    /// Czech uses the longer "SPUSTIT HRU" (start the game) where the other languages have one or
    /// two short words, so this button text varies a lot in length.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText Play = L(cs: "SPUSTIT HRU", en: "PLAY", de: "SPIELEN", pl: "GRAJ", es: "JUGAR", fr: "JOUER", tr: "OYNA");
    public static readonly AldeNia.Shared.Localization.LocText Retry = L(cs: "ZKUSIT ZNOVU", en: "TRY AGAIN", de: "ERNEUT VERSUCHEN", pl: "SPRÓBUJ PONOWNIE", es: "REINTENTAR", fr: "RÉESSAYER", tr: "TEKRAR DENE");
    public static readonly AldeNia.Shared.Localization.LocText UninstallGame = L(cs: "ODINSTALOVAT HRU", en: "UNINSTALL GAME", de: "SPIEL DEINSTALLIEREN", pl: "ODINSTALUJ GRĘ", es: "DESINSTALAR JUEGO", fr: "DÉSINSTALLER LE JEU", tr: "OYUNU KALDIR");
    /// <summary>
    /// GameRunning, AlreadyPlaying and Unavailable are capitalised state labels with no slot or
    /// trailing punctuation.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText GameRunning = L(cs: "HRA BĚŽÍ", en: "GAME RUNNING", de: "SPIEL LÄUFT", pl: "GRA DZIAŁA", es: "JUEGO EN MARCHA", fr: "JEU EN COURS", tr: "OYUN ÇALIŞIYOR");
    public static readonly AldeNia.Shared.Localization.LocText AlreadyPlaying = L(cs: "UŽ HRAJEŠ", en: "ALREADY PLAYING", de: "SPIELST SCHON", pl: "JUŻ GRASZ", es: "YA ESTÁS JUGANDO", fr: "DÉJÀ EN JEU", tr: "ZATEN OYUNDASIN");
    public static readonly AldeNia.Shared.Localization.LocText Unavailable = L(cs: "NEDOSTUPNÉ", en: "UNAVAILABLE", de: "NICHT VERFÜGBAR", pl: "NIEDOSTĘPNE", es: "NO DISPONIBLE", fr: "INDISPONIBLE", tr: "KULLANILAMIYOR");

    // stavy připojení
    public static readonly AldeNia.Shared.Localization.LocText MaintenanceTitle = L(cs: "PROBÍHÁ ÚDRŽBA", en: "MAINTENANCE", de: "WARTUNG LÄUFT", pl: "TRWA KONSERWACJA", es: "MANTENIMIENTO", fr: "MAINTENANCE EN COURS", tr: "BAKIM YAPILIYOR");
    /// <summary>
    /// The admin variant. MaintenanceWhitelist says the same for a whitelist entry and gives the
    /// reason in the sentence itself.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText MaintenanceAdmin = L(cs: "Server je v údržbě, ale jako admin se můžeš připojit.", en: "The server is under maintenance, but as an admin you can connect.", de: "Der Server wird gewartet, aber als Admin kannst du dich verbinden.", pl: "Serwer jest w konserwacji, ale jako admin możesz się połączyć.", es: "El servidor está en mantenimiento, pero como admin puedes conectarte.", fr: "Le serveur est en maintenance, mais en tant qu'admin tu peux te connecter.", tr: "Sunucu bakımda ama yönetici olarak bağlanabilirsin.");
    /// <summary>
    /// The French and Spanish versions translate "whitelist" ("liste blanche", "lista blanca"),
    /// while the Czech keeps the English word.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText MaintenanceWhitelist = L(cs: "Server je v údržbě, ale můžeš se připojit, protože jsi na whitelistu.", en: "The server is under maintenance, but you can connect because you are on the whitelist.", de: "Der Server wird gewartet, aber du kannst dich verbinden, weil du auf der Whitelist stehst.", pl: "Serwer jest w konserwacji, ale możesz się połączyć, bo jesteś na białej liście.", es: "El servidor está en mantenimiento, pero puedes conectarte porque estás en la lista blanca.", fr: "Le serveur est en maintenance, mais tu peux te connecter car tu es sur la liste blanche.", tr: "Sunucu bakımda ama beyaz listede olduğun için bağlanabilirsin.");
    /// <summary>
    /// Starts with a space and has a {0} slot for the end time, so it can be appended to another
    /// maintenance sentence. For example, "... after it ends." plus this text formatted with
    /// "18:30" gives "... after it ends. Expected to end at about 18:30.".
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText MaintenanceEndAt = L(cs: " Konec přibližně v {0}.", en: " Expected to end at about {0}.", de: " Ende etwa um {0}.", pl: " Koniec około {0}.", es: " Termina hacia las {0}.", fr: " Fin prévue vers {0}.", tr: " Yaklaşık {0}'da bitecek.");
    /// <summary>
    /// A complete sentence with no slot. MaintenanceEndAt can be appended after it, because that
    /// entry begins with its own space.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText MaintenancePlayAfter = L(cs: "Server je v údržbě, hrát půjde hned po jejím skončení.", en: "The server is under maintenance, you can play as soon as it ends.", de: "Der Server wird gewartet, spielen kannst du gleich nach dem Ende.", pl: "Serwer jest w konserwacji, grać będzie można zaraz po jej zakończeniu.", es: "El servidor está en mantenimiento; podrás jugar en cuanto termine.", fr: "Le serveur est en maintenance, tu pourras jouer dès qu'elle sera finie.", tr: "Sunucu bakımda, biter bitmez oynayabilirsin.");
    /// <summary>
    /// A capitalised heading. LauncherWaits and NewVersionAfterClose are sentence-case detail lines
    /// that go with game-running states.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText GameEnded = L(cs: "HRA BYLA UKONČENA", en: "THE GAME WAS CLOSED", de: "DAS SPIEL WURDE BEENDET", pl: "GRA ZOSTAŁA ZAMKNIĘTA", es: "EL JUEGO SE HA CERRADO", fr: "LE JEU A ÉTÉ FERMÉ", tr: "OYUN KAPATILDI");
    public static readonly AldeNia.Shared.Localization.LocText LauncherWaits = L(cs: "Launcher počká, až hru zavřeš.", en: "The launcher waits until you close the game.", de: "Der Launcher wartet, bis du das Spiel schließt.", pl: "Launcher poczeka, aż zamkniesz grę.", es: "El launcher esperará a que cierres el juego.", fr: "Le launcher attend que tu fermes le jeu.", tr: "Başlatıcı, oyunu kapatmanı bekleyecek.");
    /// <summary>
    /// Promises a download right after the game closes. UpdateAfterClose makes a similar promise
    /// about finishing an update. These are separate strings with different wording.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText NewVersionAfterClose = L(cs: "Je venku nová verze - stáhne se hned, jak hru zavřeš.", en: "A new version is out - it downloads as soon as you close the game.", de: "Eine neue Version ist da - sie wird geladen, sobald du das Spiel schließt.", pl: "Jest nowa wersja - pobierze się, gdy tylko zamkniesz grę.", es: "Hay una nueva versión: se descargará en cuanto cierres el juego.", fr: "Une nouvelle version est sortie - elle se télécharge dès que tu fermes le jeu.", tr: "Yeni sürüm çıktı - oyunu kapatır kapatmaz indirilecek.");
    /// <summary>
    /// A capitalised heading only. No entry here gives a reason or a duration for the ban.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText AccessBanned = L(cs: "PŘÍSTUP ZAKÁZÁN", en: "ACCESS BANNED", de: "ZUGANG GESPERRT", pl: "DOSTĘP ZABLOKOWANY", es: "ACCESO BLOQUEADO", fr: "ACCÈS BLOQUÉ", tr: "ERİŞİM YASAKLANDI");
    /// <summary>
    /// "In space" is the game's own phrasing, kept literally in every language ("IM ALL", "W
    /// KOSMOSIE", "UZAYDA"). AccountInSpaceInfo gives the matching explanation.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText AccountInSpace = L(cs: "ÚČET JE VE VESMÍRU", en: "ACCOUNT IS IN SPACE", de: "KONTO IST IM ALL", pl: "KONTO JEST W KOSMOSIE", es: "LA CUENTA ESTÁ EN EL ESPACIO", fr: "LE COMPTE EST DANS L'ESPACE", tr: "HESAP UZAYDA");
    /// <summary>
    /// Says the account is active on another device and that closing the game there allows play
    /// here. The condition is stated only in text.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText AccountInSpaceInfo = L(cs: "Tvůj účet je právě spuštěný ve vesmíru na jiném zařízení. Až tam hru ukončíš, můžeš hrát tady.", en: "Your account is in space on another device right now. Once you close the game there, you can play here.", de: "Dein Konto ist gerade auf einem anderen Gerät im All. Sobald du das Spiel dort beendest, kannst du hier spielen.", pl: "Twoje konto jest teraz w kosmosie na innym urządzeniu. Gdy tam zamkniesz grę, zagrasz tutaj.", es: "Tu cuenta está ahora en el espacio en otro dispositivo. Cuando cierres el juego allí, podrás jugar aquí.", fr: "Ton compte est en ce moment dans l'espace sur un autre appareil. Dès que tu fermes le jeu là-bas, tu peux jouer ici.", tr: "Hesabın şu an başka bir cihazda uzayda. Oradan oyunu kapatınca burada oynayabilirsin.");
    /// <summary>
    /// In French this reads "CONNEXION AU SERVEUR", while LoginTab and LoggingInTitle are both
    /// plain "CONNEXION". Only this entry adds "au serveur".
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText Connecting = L(cs: "PŘIPOJUJI SE", en: "CONNECTING", de: "VERBINDE", pl: "ŁĄCZĘ", es: "CONECTANDO", fr: "CONNEXION AU SERVEUR", tr: "BAĞLANILIYOR");
    /// <summary>
    /// In German the heading is the noun "ANMELDUNG" (login), while Connecting uses the verb
    /// "VERBINDE". The status titles do not share one grammatical form.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText LoggingInTitle = L(cs: "PŘIHLAŠUJI", en: "LOGGING IN", de: "ANMELDUNG", pl: "LOGOWANIE", es: "INICIANDO SESIÓN", fr: "CONNEXION", tr: "GİRİŞ YAPILIYOR");
    /// <summary>
    /// CheckingLauncher and UpdatingLauncher are capitalised progress headings. NewLauncherVersion
    /// carries the version number in its own slot.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText CheckingLauncher = L(cs: "KONTROLUJI LAUNCHER", en: "CHECKING THE LAUNCHER", de: "PRÜFE LAUNCHER", pl: "SPRAWDZAM LAUNCHER", es: "COMPROBANDO EL LAUNCHER", fr: "VÉRIFICATION DU LAUNCHER", tr: "BAŞLATICI KONTROL EDİLİYOR");
    public static readonly AldeNia.Shared.Localization.LocText UpdatingLauncher = L(cs: "AKTUALIZUJI LAUNCHER", en: "UPDATING THE LAUNCHER", de: "AKTUALISIERE LAUNCHER", pl: "AKTUALIZUJĘ LAUNCHER", es: "ACTUALIZANDO EL LAUNCHER", fr: "MISE À JOUR DU LAUNCHER", tr: "BAŞLATICI GÜNCELLENİYOR");
    /// <summary>
    /// {0} takes the version text. It comes last in every language, but formatting rather than
    /// appending keeps it correct if a translation ever moves it.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText NewLauncherVersion = L(cs: "Nová verze launcheru {0}", en: "New launcher version {0}", de: "Neue Launcher-Version {0}", pl: "Nowa wersja launchera {0}", es: "Nueva versión del launcher {0}", fr: "Nouvelle version du launcher {0}", tr: "Yeni başlatıcı sürümü {0}");
    /// <summary>
    /// Capitalised like the other progress headings. Several of them are long in some languages,
    /// such as the Spanish versions of UpdateServerDown, which exceed 40 characters.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText CheckingGameVersion = L(cs: "KONTROLUJI VERZI HRY", en: "CHECKING THE GAME VERSION", de: "PRÜFE SPIELVERSION", pl: "SPRAWDZAM WERSJĘ GRY", es: "COMPROBANDO LA VERSIÓN", fr: "VÉRIFICATION DE LA VERSION", tr: "OYUN SÜRÜMÜ KONTROL EDİLİYOR");
    public static readonly AldeNia.Shared.Localization.LocText UpdateServerDown = L(cs: "SERVER AKTUALIZACÍ JE NEDOSTUPNÝ", en: "UPDATE SERVER UNAVAILABLE", de: "UPDATE-SERVER NICHT ERREICHBAR", pl: "SERWER AKTUALIZACJI NIEDOSTĘPNY", es: "SERVIDOR DE ACTUALIZACIONES NO DISPONIBLE", fr: "SERVEUR DE MISES À JOUR INDISPONIBLE", tr: "GÜNCELLEME SUNUCUSUNA ULAŞILAMIYOR");
    /// <summary>
    /// The detail line that can sit under UpdateServerDown. It is a full sentence with a final
    /// period, unlike the headings.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText PlayInstalled = L(cs: "Můžeš hrát nainstalovanou verzi.", en: "You can play the installed version.", de: "Du kannst die installierte Version spielen.", pl: "Możesz grać w zainstalowaną wersję.", es: "Puedes jugar la versión instalada.", fr: "Tu peux jouer à la version installée.", tr: "Yüklü sürümü oynayabilirsin.");
    /// <summary>
    /// A capitalised heading. CheckInternetLine is the slot-free detail sentence without a leading
    /// space that fits under it.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText CannotConnect = L(cs: "NELZE SE PŘIPOJIT", en: "CANNOT CONNECT", de: "KEINE VERBINDUNG", pl: "NIE MOŻNA POŁĄCZYĆ", es: "NO SE PUEDE CONECTAR", fr: "CONNEXION IMPOSSIBLE", tr: "BAĞLANILAMIYOR");
    /// <summary>
    /// The standalone form of CheckInternet. The only difference is that this one has no leading
    /// space.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText CheckInternetLine = L(cs: "Zkontroluj připojení k internetu.", en: "Check your internet connection.", de: "Prüfe deine Internetverbindung.", pl: "Sprawdź połączenie z internetem.", es: "Comprueba tu conexión a internet.", fr: "Vérifie ta connexion internet.", tr: "İnternet bağlantını kontrol et.");
    public static readonly AldeNia.Shared.Localization.LocText NewVersionPreparing = L(cs: "NOVÁ VERZE SE PŘIPRAVUJE", en: "NEW VERSION IS BEING PREPARED", de: "NEUE VERSION WIRD VORBEREITET", pl: "NOWA WERSJA SIĘ PRZYGOTOWUJE", es: "SE ESTÁ PREPARANDO UNA NUEVA VERSIÓN", fr: "NOUVELLE VERSION EN PRÉPARATION", tr: "YENİ SÜRÜM HAZIRLANIYOR");
    /// <summary>
    /// {0} takes a version. NewVersionPreparing is the matching capitalised heading, and this
    /// sentence gives no time beyond "in a moment".
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText VersionSoon = L(cs: "Verze {0} bude ke stažení za chvíli.", en: "Version {0} will be ready to download in a moment.", de: "Version {0} ist gleich zum Download bereit.", pl: "Wersja {0} będzie do pobrania za chwilę.", es: "La versión {0} estará disponible en un momento.", fr: "La version {0} sera téléchargeable dans un instant.", tr: "{0} sürümü birazdan indirilebilecek.");
    /// <summary>
    /// Says the launcher retries by itself. That is wording only: nothing in this class schedules a
    /// retry.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText GameServerDown = L(cs: "Herní server je nedostupný. Jakmile se rozběhne, launcher to zkusí znovu sám.", en: "The game server is unavailable. As soon as it is back, the launcher tries again by itself.", de: "Der Spielserver ist nicht erreichbar. Sobald er läuft, versucht es der Launcher von selbst erneut.", pl: "Serwer gry jest niedostępny. Gdy tylko ruszy, launcher spróbuje ponownie sam.", es: "El servidor del juego no está disponible. En cuanto vuelva, el launcher lo intentará solo.", fr: "Le serveur de jeu est indisponible. Dès qu'il revient, le launcher réessaie tout seul.", tr: "Oyun sunucusuna ulaşılamıyor. Açılır açılmaz başlatıcı kendisi tekrar deneyecek.");
    /// <summary>
    /// The heading says "for now", suggesting a temporary failure. CannotLaunch and UpdateFailed
    /// use the same capitalised style.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText LoginFailedNow = L(cs: "PŘIHLÁŠENÍ SE TEĎ NEZDAŘILO", en: "LOGIN FAILED FOR NOW", de: "ANMELDUNG GERADE FEHLGESCHLAGEN", pl: "LOGOWANIE SIĘ TERAZ NIE UDAŁO", es: "NO SE PUDO INICIAR SESIÓN", fr: "LA CONNEXION A ÉCHOUÉ", tr: "GİRİŞ ŞU AN BAŞARISIZ");
    public static readonly AldeNia.Shared.Localization.LocText UpdateFailed = L(cs: "AKTUALIZACE SE NEZDAŘILA", en: "UPDATE FAILED", de: "UPDATE FEHLGESCHLAGEN", pl: "AKTUALIZACJA NIE POWIODŁA SIĘ", es: "LA ACTUALIZACIÓN HA FALLADO", fr: "LA MISE À JOUR A ÉCHOUÉ", tr: "GÜNCELLEME BAŞARISIZ");
    public static readonly AldeNia.Shared.Localization.LocText Launching = L(cs: "SPOUŠTÍM HRU", en: "STARTING THE GAME", de: "STARTE SPIEL", pl: "URUCHAMIAM GRĘ", es: "INICIANDO EL JUEGO", fr: "LANCEMENT DU JEU", tr: "OYUN BAŞLATILIYOR");
    /// <summary>
    /// German shortens this to "SPIEL KANN NICHT STARTEN" and Turkish to one verb phrase, so the
    /// heading length varies from language to language.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText CannotLaunch = L(cs: "HRU NELZE SPUSTIT", en: "CANNOT START THE GAME", de: "SPIEL KANN NICHT STARTEN", pl: "NIE MOŻNA URUCHOMIĆ GRY", es: "NO SE PUEDE INICIAR EL JUEGO", fr: "IMPOSSIBLE DE LANCER LE JEU", tr: "OYUN BAŞLATILAMIYOR");
    public static readonly AldeNia.Shared.Localization.LocText VerifyingFiles = L(cs: "OVĚŘUJI SOUBORY HRY", en: "VERIFYING GAME FILES", de: "PRÜFE SPIELDATEIEN", pl: "SPRAWDZAM PLIKI GRY", es: "VERIFICANDO ARCHIVOS", fr: "VÉRIFICATION DES FICHIERS", tr: "OYUN DOSYALARI DOĞRULANIYOR");
    /// <summary>
    /// Two slots, the first shown before the slash and the second after it. Formatting with 12 and
    /// 340 gives "12 / 340 files". Every translation keeps {0} first, so the arguments have to be
    /// passed in that order. The noun does not change with the count, which matters for Czech and
    /// Polish, whose plural forms otherwise do.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText FilesCount = L(cs: "{0} / {1} souborů", en: "{0} / {1} files", de: "{0} / {1} Dateien", pl: "{0} / {1} plików", es: "{0} / {1} archivos", fr: "{0} / {1} fichiers", tr: "{0} / {1} dosya");
    /// <summary>
    /// Capitalised heading. The German uses "VIRENSCANNER" rather than the English loanword used by
    /// most of the other languages.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText WaitingAntivirus = L(cs: "ČEKÁM NA ANTIVIRUS", en: "WAITING FOR THE ANTIVIRUS", de: "WARTE AUF DEN VIRENSCANNER", pl: "CZEKAM NA ANTYWIRUS", es: "ESPERANDO AL ANTIVIRUS", fr: "EN ATTENTE DE L'ANTIVIRUS", tr: "ANTİVİRÜS BEKLENİYOR");
    /// <summary>
    /// Says the file is downloaded again after about a minute. This is wording only: the one-minute
    /// wait is not defined anywhere in this class.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText AntivirusInfo = L(cs: "Soubor hry teď kontroluje jiný program. Když to do minuty nepustí, stáhne se znovu.", en: "Another program is checking a game file right now. If it doesn't let go within a minute, it is downloaded again.", de: "Ein anderes Programm prüft gerade eine Spieldatei. Gibt es sie nicht binnen einer Minute frei, wird sie neu geladen.", pl: "Inny program sprawdza teraz plik gry. Jeśli nie zwolni go w ciągu minuty, pobierze się ponownie.", es: "Otro programa está revisando un archivo del juego. Si no lo libera en un minuto, se volverá a descargar.", fr: "Un autre programme vérifie en ce moment un fichier du jeu. S'il ne le libère pas en une minute, il est retéléchargé.", tr: "Başka bir program şu an bir oyun dosyasını kontrol ediyor. Bir dakika içinde bırakmazsa yeniden indirilecek.");
    public static readonly AldeNia.Shared.Localization.LocText Unpacking = L(cs: "ROZBALUJI SOUBORY HRY", en: "UNPACKING GAME FILES", de: "ENTPACKE SPIELDATEIEN", pl: "ROZPAKOWUJĘ PLIKI GRY", es: "DESCOMPRIMIENDO ARCHIVOS", fr: "DÉCOMPRESSION DES FICHIERS", tr: "OYUN DOSYALARI AÇILIYOR");
    /// <summary>
    /// The detail line under Unpacking. Its wording speaks of checking data, while the heading
    /// speaks of unpacking, so the two describe different parts of the step.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText UnpackingInfo = L(cs: "Kontroluji stažená data, chvilku to potrvá.", en: "Checking the downloaded data, this takes a moment.", de: "Prüfe die geladenen Daten, das dauert einen Moment.", pl: "Sprawdzam pobrane dane, chwilę to potrwa.", es: "Comprobando los datos descargados, tardará un momento.", fr: "Vérification des données téléchargées, un instant.", tr: "İndirilen veriler kontrol ediliyor, biraz sürecek.");
    public static readonly AldeNia.Shared.Localization.LocText DownloadingGame = L(cs: "STAHUJI HRU", en: "DOWNLOADING THE GAME", de: "LADE SPIEL HERUNTER", pl: "POBIERAM GRĘ", es: "DESCARGANDO EL JUEGO", fr: "TÉLÉCHARGEMENT DU JEU", tr: "OYUN İNDİRİLİYOR");
    /// <summary>
    /// DownloadingGame and DownloadingUpdate are parallel headings that differ only in their
    /// object.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DownloadingUpdate = L(cs: "STAHUJI AKTUALIZACI", en: "DOWNLOADING THE UPDATE", de: "LADE UPDATE HERUNTER", pl: "POBIERAM AKTUALIZACJĘ", es: "DESCARGANDO LA ACTUALIZACIÓN", fr: "TÉLÉCHARGEMENT DE LA MISE À JOUR", tr: "GÜNCELLEME İNDİRİLİYOR");
    /// <summary>
    /// Starts with two spaces, a middle dot and two more spaces, so it can be appended to a
    /// progress line. For example, "1.2 GB" plus this text formatted with "3 min" gives "1.2 GB  ·
    /// 3 min left". Czech and German put {0} after the verb, which is another reason to format
    /// rather than append.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText Remaining = L(cs: "  ·  zbývá {0}", en: "  ·  {0} left", de: "  ·  noch {0}", pl: "  ·  zostało {0}", es: "  ·  quedan {0}", fr: "  ·  reste {0}", tr: "  ·  {0} kaldı");
    public static readonly AldeNia.Shared.Localization.LocText CloseGamePlease = L(cs: "ZAVŘI PROSÍM HRU", en: "PLEASE CLOSE THE GAME", de: "BITTE SCHLIESSE DAS SPIEL", pl: "ZAMKNIJ GRĘ", es: "CIERRA EL JUEGO", fr: "FERME LE JEU", tr: "LÜTFEN OYUNU KAPAT");
    /// <summary>
    /// Czech and Polish refer to the game with a feminine pronoun ("jejím") because "hra"/"gra" is
    /// feminine. The English says "the game" explicitly, so the translations depend on the
    /// preceding heading for context.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText UpdateAfterClose = L(cs: "Aktualizace se dokončí hned po jejím ukončení.", en: "The update finishes as soon as you close the game.", de: "Das Update wird abgeschlossen, sobald du das Spiel schließt.", pl: "Aktualizacja zakończy się zaraz po jej zamknięciu.", es: "La actualización terminará en cuanto lo cierres.", fr: "La mise à jour se termine dès que tu le fermes.", tr: "Güncelleme oyunu kapatır kapatmaz tamamlanacak.");
    /// <summary>
    /// The shortest progress heading. In French it is the noun "INSTALLATION" rather than a verb.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText Installing = L(cs: "INSTALUJI", en: "INSTALLING", de: "INSTALLIERE", pl: "INSTALUJĘ", es: "INSTALANDO", fr: "INSTALLATION", tr: "YÜKLENİYOR");

    // novinky
    public static readonly AldeNia.Shared.Localization.LocText News = L(cs: "NOVINKY", en: "NEWS", de: "NEUIGKEITEN", pl: "NOWOŚCI", es: "NOVEDADES", fr: "ACTUALITÉS", tr: "HABERLER");
    /// <summary>
    /// Ends with the "›" character as a link-style arrow in every translation. The link target is
    /// not part of this string.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText FullDevlog = L(cs: "Celý devlog na Discordu ›", en: "Full devlog on Discord ›", de: "Ganzes Devlog auf Discord ›", pl: "Cały devlog na Discordzie ›", es: "Devlog completo en Discord ›", fr: "Tout le devlog sur Discord ›", tr: "Tüm devlog Discord'da ›");
    /// <summary>
    /// Uses the single ellipsis character. NewsFailed and NewsEmpty cover the two other outcomes, a
    /// failed load and an empty list, and each has its own entry.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText NewsLoading = L(cs: "Načítám novinky…", en: "Loading news…", de: "Lade Neuigkeiten…", pl: "Wczytuję nowości…", es: "Cargando novedades…", fr: "Chargement des actualités…", tr: "Haberler yükleniyor…");
    public static readonly AldeNia.Shared.Localization.LocText NewsFailed = L(cs: "Novinky se teď nepodařilo načíst.", en: "The news could not be loaded right now.", de: "Die Neuigkeiten konnten gerade nicht geladen werden.", pl: "Nie udało się teraz wczytać nowości.", es: "No se han podido cargar las novedades.", fr: "Impossible de charger les actualités pour le moment.", tr: "Haberler şu an yüklenemedi.");
    /// <summary>
    /// Kept apart from NewsFailed, so an empty result and a failed load read differently to the
    /// player.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText NewsEmpty = L(cs: "Zatím tu nejsou žádné novinky.", en: "No news yet.", de: "Noch keine Neuigkeiten.", pl: "Na razie brak nowości.", es: "Aún no hay novedades.", fr: "Pas encore d'actualités.", tr: "Henüz haber yok.");

    // chyby flow
    public static readonly AldeNia.Shared.Localization.LocText DiscordStartFailed = L(cs: "Přihlášení přes Discord se nepodařilo spustit.", en: "The Discord login could not be started.", de: "Die Discord-Anmeldung konnte nicht gestartet werden.", pl: "Nie udało się uruchomić logowania przez Discord.", es: "No se pudo iniciar el inicio de sesión con Discord.", fr: "Impossible de lancer la connexion Discord.", tr: "Discord girişi başlatılamadı.");
    public static readonly AldeNia.Shared.Localization.LocText DiscordExpired = L(cs: "Přihlášení přes Discord vypršelo, zkus to znovu.", en: "The Discord login expired, please try again.", de: "Die Discord-Anmeldung ist abgelaufen, versuche es erneut.", pl: "Logowanie przez Discord wygasło, spróbuj ponownie.", es: "El inicio de sesión con Discord ha caducado, inténtalo de nuevo.", fr: "La connexion Discord a expiré, réessaie.", tr: "Discord girişinin süresi doldu, tekrar dene.");
    /// <summary>
    /// A passive past form in every language. BrowserCancelled is the shorter heading form of the
    /// same event.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DiscordCancelled = L(cs: "Přihlášení přes Discord bylo zrušeno.", en: "The Discord login was cancelled.", de: "Die Discord-Anmeldung wurde abgebrochen.", pl: "Logowanie przez Discord zostało anulowane.", es: "Se ha cancelado el inicio de sesión con Discord.", fr: "La connexion Discord a été annulée.", tr: "Discord girişi iptal edildi.");

    // stránka v prohlížeči
    public static readonly AldeNia.Shared.Localization.LocText BrowserInvalidRequest = L(cs: "Neplatný požadavek", en: "Invalid request", de: "Ungültige Anfrage", pl: "Nieprawidłowe żądanie", es: "Solicitud no válida", fr: "Requête invalide", tr: "Geçersiz istek");
    public static readonly AldeNia.Shared.Localization.LocText BrowserStartAgain = L(cs: "Spusť přihlášení přes Discord znovu z launcheru.", en: "Start the Discord login again from the launcher.", de: "Starte die Discord-Anmeldung erneut im Launcher.", pl: "Uruchom logowanie przez Discord ponownie z launchera.", es: "Vuelve a iniciar sesión con Discord desde el launcher.", fr: "Relance la connexion Discord depuis le launcher.", tr: "Discord girişini başlatıcıdan yeniden başlat.");
    /// <summary>
    /// A short heading without a final period. It pairs with BrowserCanClose or
    /// BrowserCanCloseAldeNia as the sentence under it.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText BrowserCancelled = L(cs: "Přihlášení zrušeno", en: "Login cancelled", de: "Anmeldung abgebrochen", pl: "Logowanie anulowane", es: "Inicio de sesión cancelado", fr: "Connexion annulée", tr: "Giriş iptal edildi");
    public static readonly AldeNia.Shared.Localization.LocText BrowserCanClose = L(cs: "Můžeš zavřít tuto stránku a vrátit se do launcheru.", en: "You can close this page and go back to the launcher.", de: "Du kannst diese Seite schließen und zum Launcher zurückkehren.", pl: "Możesz zamknąć tę stronę i wrócić do launchera.", es: "Puedes cerrar esta página y volver al launcher.", fr: "Tu peux fermer cette page et revenir au launcher.", tr: "Bu sayfayı kapatıp başlatıcıya dönebilirsin.");
    /// <summary>
    /// Identical to BrowserCanClose except that it names the game. Both exist, so the page text can
    /// come with or without the name.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText BrowserCanCloseAldeNia = L(cs: "Můžeš zavřít tuto stránku a vrátit se do launcheru AldeNia.", en: "You can close this page and go back to the AldeNia launcher.", de: "Du kannst diese Seite schließen und zum AldeNia Launcher zurückkehren.", pl: "Możesz zamknąć tę stronę i wrócić do launchera AldeNia.", es: "Puedes cerrar esta página y volver al launcher de AldeNia.", fr: "Tu peux fermer cette page et revenir au launcher AldeNia.", tr: "Bu sayfayı kapatıp AldeNia başlatıcısına dönebilirsin.");

    // server/síť
    public static readonly AldeNia.Shared.Localization.LocText CannotReachServer = L(cs: "Nelze se připojit k hernímu serveru.", en: "Cannot connect to the game server.", de: "Keine Verbindung zum Spielserver.", pl: "Nie można połączyć się z serwerem gry.", es: "No se puede conectar con el servidor del juego.", fr: "Impossible de se connecter au serveur de jeu.", tr: "Oyun sunucusuna bağlanılamıyor.");
    public static readonly AldeNia.Shared.Localization.LocText ServerUnexpected = L(cs: "Server odpověděl neočekávaně.", en: "The server answered unexpectedly.", de: "Der Server hat unerwartet geantwortet.", pl: "Serwer odpowiedział nieoczekiwanie.", es: "El servidor respondió de forma inesperada.", fr: "Le serveur a répondu de façon inattendue.", tr: "Sunucu beklenmedik şekilde yanıt verdi.");
    public static readonly AldeNia.Shared.Localization.LocText ConnectionLost = L(cs: "Spojení se serverem se přerušilo.", en: "The connection to the server was lost.", de: "Die Verbindung zum Server wurde unterbrochen.", pl: "Połączenie z serwerem zostało przerwane.", es: "Se ha perdido la conexión con el servidor.", fr: "La connexion au serveur a été interrompue.", tr: "Sunucuyla bağlantı kesildi.");
    /// <summary>
    /// The text promises a retry "in a minute". Nothing in this class measures that wait.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText TooManyAttempts = L(cs: "Příliš mnoho pokusů. Zkus to prosím za minutu.", en: "Too many attempts. Please try again in a minute.", de: "Zu viele Versuche. Bitte versuche es in einer Minute erneut.", pl: "Zbyt wiele prób. Spróbuj za minutę.", es: "Demasiados intentos. Inténtalo de nuevo en un minuto.", fr: "Trop de tentatives. Réessaie dans une minute.", tr: "Çok fazla deneme. Lütfen bir dakika sonra tekrar dene.");
    public static readonly AldeNia.Shared.Localization.LocText EnterFullPath = L(cs: "Zadej celou cestu ke složce.", en: "Enter the full path to the folder.", de: "Gib den vollständigen Pfad zum Ordner ein.", pl: "Podaj pełną ścieżkę do folderu.", es: "Introduce la ruta completa de la carpeta.", fr: "Saisis le chemin complet du dossier.", tr: "Klasörün tam yolunu gir.");
    /// <summary>
    /// Asks for a different folder. FolderPickerFailed and EnterFullPath belong to the same folder
    /// step but are independent strings.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText FolderNotWritable = L(cs: "Do této složky nelze zapisovat - vyber prosím jinou.", en: "This folder is not writable - please choose another one.", de: "In diesen Ordner kann nicht geschrieben werden - bitte wähle einen anderen.", pl: "Do tego folderu nie można zapisywać - wybierz inny.", es: "No se puede escribir en esta carpeta; elige otra.", fr: "Impossible d'écrire dans ce dossier - choisis-en un autre.", tr: "Bu klasöre yazılamıyor - lütfen başka birini seç.");
    /// <summary>
    /// Includes its own internet check with " - ". Appending CheckInternet as well would repeat the
    /// advice.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText LauncherDownloadFailed = L(cs: "Launcher se nepodařilo stáhnout - zkontroluj připojení k internetu.", en: "The launcher could not be downloaded - check your internet connection.", de: "Der Launcher konnte nicht geladen werden - prüfe deine Internetverbindung.", pl: "Nie udało się pobrać launchera - sprawdź połączenie z internetem.", es: "No se pudo descargar el launcher; comprueba tu conexión a internet.", fr: "Impossible de télécharger le launcher - vérifie ta connexion internet.", tr: "Başlatıcı indirilemedi - internet bağlantını kontrol et.");
    /// <summary>
    /// Distinguishes a damaged download from a failed one (LauncherDownloadFailed). The first asks
    /// to try again, the second to check the connection.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText LauncherCorrupt = L(cs: "Stažený launcher je poškozený - zkus to prosím znovu.", en: "The downloaded launcher is damaged - please try again.", de: "Der geladene Launcher ist beschädigt - bitte versuche es erneut.", pl: "Pobrany launcher jest uszkodzony - spróbuj ponownie.", es: "El launcher descargado está dañado; inténtalo de nuevo.", fr: "Le launcher téléchargé est endommagé - réessaie.", tr: "İndirilen başlatıcı bozuk - lütfen tekrar dene.");

    // aktualizace hry
    public static readonly AldeNia.Shared.Localization.LocText GameNotInstalled = L(cs: "Hra není nainstalovaná.", en: "The game is not installed.", de: "Das Spiel ist nicht installiert.", pl: "Gra nie jest zainstalowana.", es: "El juego no está instalado.", fr: "Le jeu n'est pas installé.", tr: "Oyun yüklü değil.");
    public static readonly AldeNia.Shared.Localization.LocText InvalidSignature = L(cs: "Neplatný podpis aktualizace.", en: "Invalid update signature.", de: "Ungültige Update-Signatur.", pl: "Nieprawidłowy podpis aktualizacji.", es: "Firma de actualización no válida.", fr: "Signature de mise à jour invalide.", tr: "Geçersiz güncelleme imzası.");
    /// <summary>
    /// Says the download stopped. InvalidSignature is the shorter form without that statement.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText SignatureMismatch = L(cs: "Podpis aktualizace nesouhlasí - stahování zastaveno.", en: "The update signature does not match - download stopped.", de: "Die Update-Signatur stimmt nicht - Download gestoppt.", pl: "Podpis aktualizacji się nie zgadza - pobieranie zatrzymane.", es: "La firma de la actualización no coincide; descarga detenida.", fr: "La signature de la mise à jour ne correspond pas - téléchargement arrêté.", tr: "Güncelleme imzası uyuşmuyor - indirme durduruldu.");
    public static readonly AldeNia.Shared.Localization.LocText EmptyResponse = L(cs: "Prázdná odpověď serveru.", en: "Empty server response.", de: "Leere Serverantwort.", pl: "Pusta odpowiedź serwera.", es: "Respuesta vacía del servidor.", fr: "Réponse vide du serveur.", tr: "Sunucudan boş yanıt.");
    /// <summary>
    /// Starts with a lowercase letter and has no final period, so it reads as a fragment to insert
    /// into another text. Formatting DownloadInterrupted with the English version gives "The
    /// connection was interrupted: the connection stalled (30 s without data)". The "30 s" is only
    /// text and sets no timeout.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DownloadStalled = L(cs: "spojení se zaseklo (30 s bez dat)", en: "the connection stalled (30 s without data)", de: "die Verbindung hängt (30 s ohne Daten)", pl: "połączenie się zawiesiło (30 s bez danych)", es: "la conexión se ha atascado (30 s sin datos)", fr: "la connexion est bloquée (30 s sans données)", tr: "bağlantı takıldı (30 sn veri yok)");
    /// <summary>
    /// {0} follows the colon in every language. ChecksumMismatch and InvalidManifestPath below use
    /// the same pattern, so a caller formats the detail into the slot.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText DownloadInterrupted = L(cs: "Spojení se přerušilo: {0}", en: "The connection was interrupted: {0}", de: "Verbindung unterbrochen: {0}", pl: "Połączenie przerwane: {0}", es: "Conexión interrumpida: {0}", fr: "Connexion interrompue : {0}", tr: "Bağlantı kesildi: {0}");
    public static readonly AldeNia.Shared.Localization.LocText ChecksumMismatch = L(cs: "Kontrolní součet nesouhlasí: {0}", en: "Checksum mismatch: {0}", de: "Prüfsumme stimmt nicht: {0}", pl: "Suma kontrolna się nie zgadza: {0}", es: "La suma de comprobación no coincide: {0}", fr: "La somme de contrôle ne correspond pas : {0}", tr: "Sağlama toplamı uyuşmuyor: {0}");
    /// <summary>
    /// {0} takes the path found in the manifest. If it is filled with string.Format, braces inside
    /// the path value itself need no escaping, because only the format string is parsed.
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText InvalidManifestPath = L(cs: "Neplatná cesta v manifestu: {0}", en: "Invalid path in the manifest: {0}", de: "Ungültiger Pfad im Manifest: {0}", pl: "Nieprawidłowa ścieżka w manifeście: {0}", es: "Ruta no válida en el manifiesto: {0}", fr: "Chemin invalide dans le manifeste : {0}", tr: "Manifestte geçersiz yol: {0}");
    /// <summary>
    /// Has no slot and names no file. Its name is the only mention of the platform, since the text
    /// just says "the app".
    /// </summary>
    public static readonly AldeNia.Shared.Localization.LocText MacAppMissing = L(cs: "V archivu launcheru chybí aplikace.", en: "The launcher archive is missing the app.", de: "Im Launcher-Archiv fehlt die App.", pl: "W archiwum launchera brakuje aplikacji.", es: "Falta la aplicación en el archivo del launcher.", fr: "L'application manque dans l'archive du launcher.", tr: "Başlatıcı arşivinde uygulama eksik.");
}
