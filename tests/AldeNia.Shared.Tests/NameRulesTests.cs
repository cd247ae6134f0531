using AldeNia.Shared.Protocol;

namespace AldeNia.Shared.Tests;

/// <summary>Nickname and clan-tag rules: NickSymbols and ClanRules.</summary>
public class NameRulesTests
{
    private const string NickLength = "Přezdívka musí mít 3-14 znaků.";
    private const string NickBadChar = "Přezdívka obsahuje nepovolený znak. Speciální znaky vybírej z tabulky.";
    private const string NickPlain = "Přezdívka musí obsahovat aspoň 2 písmena nebo číslice.";

    [Theory]
    [InlineData("ab", NickLength)]
    [InlineData("abcdefghijklmno", NickLength)]
    [InlineData("Žluťoučký_kůň", null)]      // Latin-1/Extended letters and '_'
    [InlineData("Ωмега-7", null)]            // Greek and Cyrillic letters, a digit, '-'
    [InlineData("a b", NickBadChar)]          // space
    [InlineData("ab漢", NickBadChar)]         // a letter of another script that is not in the table
    [InlineData("a丹丹", NickPlain)]          // table letters are allowed but are not plain
    [InlineData("x--", NickPlain)]
    public void ValidateNick(string nick, string? expected) => Assert.Equal(expected, NickSymbols.Validate(nick));

    [Theory]
    [InlineData("A", "Tag musí mít 2-5 znaků.")]
    [InlineData("ABCDEF", "Tag musí mít 2-5 znaků.")]
    [InlineData("A-", null)]
    [InlineData("A B", "Tag obsahuje nepovolený znak. Speciální znaky vybírej z klávesnice.")]
    [InlineData("--", "Tag musí obsahovat aspoň 1 písmeno nebo číslici.")]
    public void ValidateClanTag(string tag, string? expected) => Assert.Equal(expected, NickSymbols.ValidateClanTag(tag));

    [Theory]
    [InlineData("Élan", "elan")]               // accents stripped
    [InlineData("\u0440aypal", "paypal")]      // Cyrillic р looks like p
    [InlineData("ᴀᴅᴍɪɴ", "admln")]             // small capitals; i and ɪ both read as l
    [InlineData("1337", "leet")]               // leet digits
    [InlineData("a_b-c丹", "abc")]             // separators and table letters dropped
    public void SkeletonCollapsesLookAlikes(string nick, string skeleton) => Assert.Equal(skeleton, NickSymbols.Skeleton(nick));

    [Theory]
    [InlineData("ΣPIC", "EPIC")]     // uppercase Σ reads as E, not as its lowercase σ → o
    [InlineData("зuper", "3uper")]   // з reads as 3, and 3 reads as e
    public void LookAlikeNicksCollide(string a, string b) => Assert.Equal(NickSymbols.Skeleton(b), NickSymbols.Skeleton(a));

    [Fact]
    public void KeysHaveNoDuplicates()
    {
        var dupes = NickSymbols.Keys.GroupBy(c => c).Where(g => g.Count() > 1).Select(g => g.Key);
        Assert.Empty(dupes);
    }

    [Theory]
    [InlineData(null, "")]
    [InlineData("   ", "")]
    [InlineData("abc", "https://discord.com/invite/abc")]
    [InlineData("a", null)]
    [InlineData("discord.gg/AbC-12", "https://discord.com/invite/AbC-12")]
    [InlineData("https://discord.gg/xyz/", "https://discord.com/invite/xyz")]
    [InlineData("https://www.discordapp.com/invite/Test", "https://discord.com/invite/Test")]
    [InlineData("https://discord.com/abc", null)]
    [InlineData("bad code!", null)]
    public void NormalizeDiscordInvite(string? input, string? expected) => Assert.Equal(expected, ClanRules.NormalizeDiscordInvite(input));

    [Fact]
    public void RoleAndRelationNames()
    {
        Assert.Equal("Member", ClanRules.RoleName(99, "en"));
        Assert.Equal("Offizier", ClanRules.RoleName(ClanRules.RoleOfficer, "de"));
        Assert.Equal("-", ClanRules.RelationName(0, "en"));
        Assert.Equal("Wojna", ClanRules.RelationName(ClanRules.RelationWar, "pl"));
    }
}
