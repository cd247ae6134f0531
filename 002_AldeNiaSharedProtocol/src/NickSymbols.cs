using System.Text;

namespace AldeNia.Shared.Protocol;

/// <summary>
/// Nickname character rules shared by the client and the server. Plain letters and digits are
/// always allowed; every other character must be one of <see cref="Keys"/> — the special
/// characters a player can pick from the special-character table.
/// </summary>
public static class NickSymbols
{
    /// <summary>Minimum number of plain (letter/digit) characters a nickname has to contain.</summary>
    private const int MinPlainCharacters = 2;

    private static HashSet<char>? symbols;
    private static HashSet<char> Symbols
        => symbols ??= new HashSet<char>(Keys);

    /// <summary>
    /// Letters from the Latin blocks (ASCII, Latin-1, Extended-A/B) and from the Greek and Cyrillic
    /// blocks. Letters from any other script only count as allowed when they are listed in the
    /// special-character table.
    /// </summary>
    private static bool IsCoveredLetter(char c)
        => char.IsLetter(c) && (c <= 591 || (c >= 880 && c <= 1023) || (c >= 1024 && c <= 1279));

    /// <summary>A plain character: a decimal digit or a letter from a covered script.</summary>
    private static bool IsPlain(char c) => (c >= '0' && c <= '9') || IsCoveredLetter(c);

    /// <summary>Whether a single character is legal inside a nickname.</summary>
    public static bool IsAllowed(char c) => IsPlain(c) || c == '-' || c == '_' || Symbols.Contains(c);

    /// <summary>
    /// Validates the length and content of a nickname. Returns <c>null</c> when it is fine,
    /// otherwise the message to show the player.
    /// </summary>
    public static string? Validate(string nick)
    {
        if (nick.Length < 3 || nick.Length > 14)
            return "Přezdívka musí mít 3-14 znaků.";

        int plain = 0;
        foreach (char c in nick)
        {
            if (!IsAllowed(c))
                return "Přezdívka obsahuje nepovolený znak. Speciální znaky vybírej z tabulky.";
            if (IsPlain(c)) plain++;
        }

        return plain >= MinPlainCharacters
            ? null
            : $"Přezdívka musí obsahovat aspoň {MinPlainCharacters} písmena nebo číslice.";
    }

    /// <summary>
    /// Validates a clan tag. The character pool is the same as for nicknames, but a tag is 2-5
    /// characters long and needs only one plain (letter/digit) character.
    /// </summary>
    public static string? ValidateClanTag(string tag)
    {
        if (tag.Length < ClanRules.TagMinLength || tag.Length > ClanRules.TagMaxLength)
            return "Tag musí mít 2-5 znaků.";

        int plain = 0;
        foreach (char c in tag)
        {
            if (!IsAllowed(c))
                return "Tag obsahuje nepovolený znak. Speciální znaky vybírej z klávesnice.";
            if (IsPlain(c)) plain++;
        }

        return plain >= 1 ? null : "Tag musí obsahovat aspoň 1 písmeno nebo číslici.";
    }

    /// <summary>
    /// The visual skeleton of a nickname, used to stop two of them looking the same.
    ///
    /// The name is decomposed first; combining marks and every character that isn't a letter or a
    /// digit are dropped. Characters in <see cref="LookAlikes"/> collapse to the ASCII letter or
    /// digit they read as; other plain letters and letters outside the special-character table are
    /// kept in lowercase, while letters taken from that table are dropped. The idea is borrowed
    /// from Unicode TR #39 (confusable detection).
    /// </summary>
    public static string Skeleton(string nick)
    {
        var sb = new StringBuilder(nick.Length);
        string decomposed = nick.Normalize(NormalizationForm.FormD);
        for (int i = 0; i < decomposed.Length; i++)
        {
            char ch = decomposed[i];
            if (char.GetUnicodeCategory(ch) == System.Globalization.UnicodeCategory.NonSpacingMark
                || !char.IsLetterOrDigit(ch))
                continue;   // combining marks and anything that isn't a letter or a digit: dropped silently

            char lower = char.ToLowerInvariant(ch);
            // The character itself first, so an uppercase entry such as Σ→e is not shadowed by its
            // lowercase form.
            bool keep = LookAlikes.TryGetValue(ch, out char mapped)
                || LookAlikes.TryGetValue(lower, out mapped);
            if (keep || IsPlain(ch) || !Symbols.Contains(ch))
                sb.Append(keep ? mapped : lower);
        }
        return sb.ToString();
    }

    /// <summary>The rows of the special-character table.</summary>
    public static readonly string[] KeyRows =
    {
        // Accented and look-alike letters, one row per Latin letter
        "ÀÁÂÃÄÅÆĀĂĄǍΆΑΔΛАДàáâãäåæāăąǎάαλаᴀ",
        "ΒБВЪЬßʙβвъь",
        "ÇĆĈĊČСçćċčςсᴄ",
        "ÐĎĐðďđδдᴅ",
        "ÈÉÊËĒĔĖĘĚɆΈΕΣЁЄЕЗЭèéêëēĕėęěέεезёєᴇ",
        "ƒ",
        "ĜĞĠĢǦĝğġģǧɢ",
        "ĤĦΉΗЂЋНħʜнђћ",
        "ÌÍÎÏĪĮİĲΊΙΪІЇӀìíîïīĭįıĳɪΐίιϊії",
        "Јјᴊ",
        "",
        "ĹĻĽĿŁĺļľŀłʟℓ",
        "",
        "ÑŃŅŇŊΝΠИЙПñńņňŉŋɴήηπийп",
        "ÒÓÔÕÖØŌŐŒΌΏΟΩОòóôõöøōőœοσόоᴏ",
        "",
        "ŔŖŘɌЃГЯҐŕŗřʀгяѓґ",
        "ŚŜŞŠȘЅśŝşšșѕ",
        "",
        "ÙÚÛÜŪŮŰŲǓɄЏЦùúûüũūŭůűųǔΰμυϋύцџᴜ",
        "νᴠ",
        "",
        "ΧХχх",
        "ÝŶŸΎΥΫϒЎУЧýÿŷʏучў",
        "ŹŻŽΖźżžᴢ",
        "ΓΘΞΦΨγζθξφψϑϕ",
        "ЉЊЖЛФЫЮбжлфыэюљњѪӁ",
        "⁰¹²³⁴⁵⁶⁷⁸⁹₀₁₂₃₄₅₆₇₈₉ⁿ¼½¾⅓⅔⅛⅜⅝⅞№",
        
        // Punctuation and dots
        ".·•∙⋅°º˚˙¨…¸◦○●◎◉◘◙",
        // Stars and decorations
        "★☆✪✯✰✦✧✩✫✬✭✮⁂※✿❀❁✾❖",
        // Geometric shapes
        "◆◇◈◊■□▣▪▫▬▮▯▲△▴▵▼▽▾▿◀▶◄►▸▹◂◃",
        // Hearts and card suits
        "♥♡❤❥ღ♦♢♠♤♣♧",
        // Symbols
        "♛♚♔♕♜♞⚜☠☢☣⚔⚡↯☾☽☼☀☯✝✞✠✚✛✜†‡♪♫♂♀✓✔✗✘✈⌘",
        // Arrows
        "←↑→↓↔↕↨",
        // Math
        "+−±×÷=≠≈≃∼≡≤≥¬∞√∂∆∏∑∫∮∅∩∪∘∕∶∟⌐⌙⌠⌡⌂µ‰′″℁℅%",
        // Dashes, underscores and box drawing
        "-‐‑‒–—―_‗‾¯─│┌┐└┘├┤┬┴┼═║╒╓╔╕╖╗╘╙╚╛╜╝╞╟╠╡╢╣╤╥╦╧╨╩╪╫╬┊┋¦▀▄█▌▐░▒▓",
        // Brackets
        "()[]{}‹›«»⁽⁾【】『』「」〖〗〔〕《》",
        // Quotes
        "'\"‘’‚“”„ʼ´ˆˇˉ˘˛˜˝΄΅^~",
        // Punctuation
        "!¡?¿‼,;/⁄&§¶©®™ª‿⁀",
        // Currency
        "$¢£¤¥€₣₤₧",
        // Other
        "ツッシミ彡〆乂亗刀卄丂丨丹匚"
    };

    /// <summary>Every available nickname symbol, in key-table order.</summary>
    public static readonly string Keys = string.Concat(KeyRows);

    /// <summary>
    /// Characters that read as an ASCII letter or digit: small capitals and look-alike letters from
    /// other scripts. Each of them is written as the ASCII letter (or digit) a reader takes it for.
    ///
    /// The skeleton looks keys up in lowercase first, so a single lowercase entry such as Cyrillic
    /// "а" covers both cases.
    /// </summary>
    private static readonly Dictionary<char, char> LookAlikes = new()
    {
        // Greek letters that look like Latin ones.
        ['Λ'] = 'a', ['Δ'] = 'a',
        ['Σ'] = 'e',
        ['Π'] = 'n',
        ['ß'] = 'b',
        // Latin stroked or ligature forms that don't decompose to their base letter.
        ['Ø'] = 'o', ['ø'] = 'o',
        ['Æ'] = 'a', ['æ'] = 'a',
        ['Œ'] = 'o', ['œ'] = 'o',
        ['Ð'] = 'd', ['ð'] = 'd',
        ['Þ'] = 'p', ['þ'] = 'p',
        ['ł'] = 'l', ['Ł'] = 'l',
        ['Ŧ'] = 't', ['ŧ'] = 't',
        ['Ħ'] = 'h', ['ħ'] = 'h',
        ['Ʉ'] = 'u', ['Ɇ'] = 'e', ['Ɍ'] = 'r',
        // Small capitals and letterlike characters.
        ['ʀ'] = 'r', ['ʙ'] = 'b', ['ᴀ'] = 'a', ['ᴄ'] = 'c', ['ᴅ'] = 'd', ['ᴇ'] = 'e',
        ['ɢ'] = 'g', ['ʜ'] = 'h', ['ɪ'] = 'l', ['ᴊ'] = 'j', ['ᴋ'] = 'k', ['ʟ'] = 'l',
        ['ᴍ'] = 'm', ['ɴ'] = 'n', ['ᴏ'] = 'o', ['ᴘ'] = 'p', ['ᴛ'] = 't', ['ᴜ'] = 'u',
        ['ᴠ'] = 'v', ['ᴡ'] = 'w', ['ʏ'] = 'y', ['ᴢ'] = 'z',
        // Greek letters that are drawn as the Latin twin.
        ['α'] = 'a', ['β'] = 'b', ['ε'] = 'e', ['ι'] = 'l', ['κ'] = 'k',
        ['ο'] = 'o', ['ρ'] = 'p', ['τ'] = 't', ['υ'] = 'u', ['χ'] = 'x',
        ['ν'] = 'v', ['μ'] = 'u', ['η'] = 'n',
        ['ζ'] = 'z', ['λ'] = 'a', ['δ'] = 'd',
        ['σ'] = 'o', ['ω'] = 'w',
        // Cyrillic letters that look like Latin ones.
        ['а'] = 'a', ['в'] = 'b', ['е'] = 'e', ['к'] = 'k', ['м'] = 'm',
        ['н'] = 'h', ['о'] = 'o', ['р'] = 'p', ['с'] = 'c', ['т'] = 't',
        ['х'] = 'x', ['у'] = 'y', ['і'] = 'l', ['ј'] = 'j', ['ѕ'] = 's',
        ['ь'] = 'b',
        // Cyrillic letters that read as some other ASCII letter or digit.
        ['п'] = 'n', ['д'] = 'd', ['я'] = 'r',
        ['з'] = 'e',   // reads as 3, and 3 itself reads as e
        // Digits and letters that read as another letter.
        ['0'] = 'o', ['1'] = 'l', ['i'] = 'l',
        // The leet numbers: 5 means S, 3 means E and so on.
        ['5'] = 's', ['3'] = 'e', ['4'] = 'a', ['7'] = 't', ['8'] = 'b',
    };
}
