/*
 * Holds the clan system's shared rules and the binary messages that carry clan actions and clan
 * state between client and server. ClanRules keeps limits, role and relation codes, localized
 * names and a normalizer for Discord invite links. ClanAction and ClanState, with their entry
 * types, write fields with BinaryWriter and read them back in the same order. ClanWire writes and
 * reads count-prefixed lists. It also writes each member's last-seen time as a separate block at
 * the very end of ClanState. Two fields are read only if bytes remain in the stream: ClanAction's
 * Arg4 and that last-seen block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AldeNia.Shared.Localization;

namespace AldeNia.Shared.Protocol
{
    /// <summary>Pravidla klanového systému — jeden zdroj pravdy pro server i klienta.</summary>
    public static class ClanRules
    {
        /// <summary>Cena založení klanu v kreditech.</summary>
        public const int FoundCostCredits = 300000;
        /// <summary>Žádost o vstup do klanu.</summary>
        public const int ApplicationCostCredits = 1500;
        /// <summary>Kapacita klanu.</summary>
        public const int MaxMembers = 100;
        /// <summary>Nejvyšší daň klanu v procentech.</summary>
        public const int MaxTaxPercent = 5;
        /// <summary>Maximální počet aliancí.</summary>
        public const int MaxAlliances = 3;

        /// <summary>
        /// Character-length limits for tag, name and texts. The serializers below write strings of
        /// any length, so these limits do not affect the wire format.
        /// </summary>
        public const int TagMinLength = 2;
        public const int TagMaxLength = 5;
        public const int NameMinLength = 3;
        public const int NameMaxLength = 24;
        public const int DescriptionMaxLength = 400;
        public const int NewsMaxLength = 200;
        public const int ApplicationMessageMaxLength = 200;

        public const int PayoutPerMembershipDay = 20000;
        public const int PayoutMaxPerDay = 1000000;

        /// <summary>
        /// Role codes stored as bytes in ClanMemberEntry.Role and ClanState.MyRole; RoleName turns
        /// them into display text.
        /// </summary>
        public const byte RoleMember = 0;
        public const byte RoleOfficer = 1;
        public const byte RoleLeader = 2;

        /// <summary>
        /// Relation codes start at 1; 0 and any value above 4 fall to the "-" branch of
        /// RelationName.
        /// </summary>
        public const byte RelationAlliance = 1;
        public const byte RelationNap = 2;
        public const byte RelationWar = 3;
        public const byte RelationPeace = 4;

        /// <summary>Kanonický prefix klanového Discord invajtu.</summary>
        public const string DiscordInvitePrefix = "https://discord.com/invite/";

        /// <summary>
        /// Klanový Discord invajt: přijme i gg a discordapp.com varianty a vrátí
        /// kanonickou absolutní URL; prázdný vstup = prázdný řetězec, null = cokoli jiného.
        /// </summary>
        public static string NormalizeDiscordInvite(string input)
        {
            // Null and whitespace-only input both end up as an empty string here, and the early
            // return below hands them back as "no invite".
            string text = (input ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return string.Empty;
            }
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(
                text,
                @"^(?:(?:https?://)?(?:www\.)?(?:discord\.gg|discord(?:app)?\.com/invite)/)?([A-Za-z0-9\-]{2,32})/?$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                return null;
            }
            // The captured code keeps its original letter case, so "discord.gg/AbC" becomes the
            // canonical prefix followed by "AbC".
            return DiscordInvitePrefix + match.Groups[1].Value;
        }

        public static string RoleName(byte role, string language = null)
        {
            // Only RoleLeader and RoleOfficer get their own text; every other byte, including
            // unknown ones, is shown as a member.
            LocText text = role == RoleLeader ? RoleLeaderText : role == RoleOfficer ? RoleOfficerText : RoleMemberText;
            return text.In(language ?? LocText.Current);
        }

        public static string RelationName(byte kind, string language = null)
        {
            switch (kind)
            {
                case RelationAlliance:
                    return AllianceText.In(language ?? LocText.Current);
                case RelationNap:
                    return NapText.In(language ?? LocText.Current);
                case RelationWar:
                    return WarText.In(language ?? LocText.Current);
                case RelationPeace:
                    return PeaceText.In(language ?? LocText.Current);
                default:
                    // An unknown kind returns a plain "-" that is the same in every language.
                    return "-";
            }
        }

        private static readonly LocText RoleLeaderText = new LocText("Vůdce", "Leader", "Anführer", "Lider", "Líder", "Chef", "Lider");
        private static readonly LocText RoleOfficerText = new LocText("Důstojník", "Officer", "Offizier", "Oficer", "Oficial", "Officier", "Subay");
        private static readonly LocText RoleMemberText = new LocText("Člen", "Member", "Mitglied", "Członek", "Miembro", "Membre", "Üye");
        private static readonly LocText AllianceText = new LocText("Aliance", "Alliance", "Allianz", "Sojusz", "Alianza", "Alliance", "İttifak");
        private static readonly LocText NapText = new LocText("Pakt o neútočení", "Non-aggression pact", "Nichtangriffspakt", "Pakt o nieagresji", "Pacto de no agresión", "Pacte de non-agression", "Saldırmazlık paktı");
        private static readonly LocText WarText = new LocText("Válka", "War", "Krieg", "Wojna", "Guerra", "Guerre", "Savaş");
        private static readonly LocText PeaceText = new LocText("Mír", "Peace", "Frieden", "Pokój", "Paz", "Paix", "Barış");

        /// <summary>Kódy zemí nabízené v nastavení klanu (ISO 3166-1 alpha-2).</summary>
        public static readonly string[] Countries = new[]
        {
            "CZ", "SK", "PL", "DE", "AT", "HU", "SI", "HR", "IT", "FR",
            "ES", "PT", "BE", "NL", "LU", "IE", "GB", "DK", "SE", "FI",
            "EE", "LV", "LT", "RO", "BG", "GR", "CY", "MT"
        };
    }

    /// <summary>Druh klientské akce ke klanu; o výsledku rozhoduje server.</summary>
    public enum ClanActionKind : byte
    {
        /// <summary>
        /// None is 0, the default of ClanAction.Kind when it is never set.
        /// </summary>
        None = 0,
        Found = 1,
        Apply = 2,
        ApplicationAccept = 3,
        ApplicationReject = 4,
        MemberKick = 5,
        MemberRole = 6,
        SetRecruiting = 7,
        SetDesc = 8,
        SetTax = 9,
        ProposalRespond = 10,
        RequestApproval = 11,
        Propose = 12,
        Withdraw = 13,
        Disband = 14,
        Leave = 15,
        NewsSet = 16,
        NewsUpdateProposal = 17,
        NewsComment = 18,
        DiscordSet = 19,
        /// <summary>
        /// The numbers are not contiguous and each one is the byte sent on the wire, so changing an
        /// existing value changes what peers decode.
        /// </summary>
        Start = 120,
        Close = 130,
        Decline = 131,
        Counter = 132,
        Payout = 250,
        ToolActivate = 251,
        AlertDecide = 252
    }

    /// <summary>Klientská akce ke klanu.</summary>
    public class ClanAction : IWireMessage
    {
        /// <summary>
        /// Sent as a single byte. Casting a byte to the enum accepts any value, so ReadFrom can
        /// yield kinds that match no declared member.
        /// </summary>
        public ClanActionKind Kind { get; set; }
        public long ClanId { get; set; }
        public long TargetAccountId { get; set; }
        /// <summary>Obecný číselný parametr akce.</summary>
        public long Value { get; set; }
        public string Arg1 { get; set; } = string.Empty;
        public string Arg2 { get; set; } = string.Empty;
        public string Arg3 { get; set; } = string.Empty;
        public string Arg4 { get; set; } = string.Empty;

        /// <summary>
        /// Fixed order: kind byte, three Int64 values, then four length-prefixed strings, with
        /// nulls written as empty.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write((byte)Kind);
            writer.Write(ClanId);
            writer.Write(TargetAccountId);
            writer.Write(Value);
            writer.Write(Arg1 ?? string.Empty);
            writer.Write(Arg2 ?? string.Empty);
            writer.Write(Arg3 ?? string.Empty);
            writer.Write(Arg4 ?? string.Empty);
        }

        /// <summary>
        /// Arg1 to Arg3 are read unconditionally; only Arg4 is optional.
        /// </summary>
        public static ClanAction ReadFrom(BinaryReader reader)
        {
            ClanAction action = new ClanAction
            {
                Kind = (ClanActionKind)reader.ReadByte(),
                ClanId = reader.ReadInt64(),
                TargetAccountId = reader.ReadInt64(),
                Value = reader.ReadInt64(),
                Arg1 = reader.ReadString(),
                Arg2 = reader.ReadString(),
                Arg3 = reader.ReadString()
            };
            // Starší klienti Arg4 neposílají; chybějící pole zůstane prázdné.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // The check only works if the stream can report Length, which a non-seekable
                // stream cannot. The action must also be the last data in the stream: any bytes
                // after it would be read as Arg4.
                action.Arg4 = reader.ReadString();
            }
            return action;
        }
    }

    /// <summary>Souhrnný řádek klanu pro seznam klanů.</summary>
    public class ClanSummary
    {
        public long ClanId { get; set; }
        public string Tag { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Faction { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string LeaderName { get; set; } = string.Empty;
        public int MemberCount { get; set; }
        public long CreatedUnix { get; set; }
        public bool Recruiting { get; set; }
        public int TaxPercent { get; set; }
        public long RankPoints { get; set; }
        public int Position { get; set; }

        /// <summary>ISO kód země (prázdný = nezadáno).</summary>
        public string Country { get; set; } = string.Empty;

        /// <summary>
        /// Discord invajt klanu (prázdný = nezadáno).
        /// </summary>
        public string DiscordUrl { get; set; } = string.Empty;

        /// <summary>
        /// Country and DiscordUrl are the last two fields and are read unconditionally, so both
        /// sides must include them.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ClanId);
            writer.Write(Tag ?? string.Empty);
            writer.Write(Name ?? string.Empty);
            writer.Write(Faction ?? string.Empty);
            writer.Write(Description ?? string.Empty);
            writer.Write(LeaderName ?? string.Empty);
            writer.Write(MemberCount);
            writer.Write(CreatedUnix);
            writer.Write(Recruiting);
            writer.Write(TaxPercent);
            writer.Write(RankPoints);
            writer.Write(Position);
            writer.Write(Country ?? string.Empty);
            writer.Write(DiscordUrl ?? string.Empty);
        }

        public static ClanSummary ReadFrom(BinaryReader reader)
        {
            return new ClanSummary
            {
                ClanId = reader.ReadInt64(),
                Tag = reader.ReadString(),
                Name = reader.ReadString(),
                Faction = reader.ReadString(),
                Description = reader.ReadString(),
                LeaderName = reader.ReadString(),
                MemberCount = reader.ReadInt32(),
                CreatedUnix = reader.ReadInt64(),
                Recruiting = reader.ReadBoolean(),
                TaxPercent = reader.ReadInt32(),
                RankPoints = reader.ReadInt64(),
                Position = reader.ReadInt32(),
                Country = reader.ReadString(),
                DiscordUrl = reader.ReadString()
            };
        }
    }

    /// <summary>Jeden člen v detailu klanu.</summary>
    public class ClanMemberEntry
    {
        /// <summary>
        /// LastSeenUnix is not part of this type's own encoding; ClanState sends it separately at
        /// the end.
        /// </summary>
        public long AccountId { get; set; }
        public string Nickname { get; set; } = string.Empty;
        public byte Role { get; set; }
        public int Level { get; set; }
        public int Rank { get; set; }
        public long RankPoints { get; set; }
        public long JoinedUnix { get; set; }
        public bool Online { get; set; }

        /// <summary>Celkem zaplacená daň.</summary>
        public long TaxPaid { get; set; }
        /// <summary>Celkem vložené kredity.</summary>
        public long Deposited { get; set; }
        /// <summary>Celkem přijaté výplaty.</summary>
        public long PayoutsReceived { get; set; }
        /// <summary>Dosud nevyplacený nárok na výplatu.</summary>
        public long EligiblePayout { get; set; }

        /// <summary>Unix čas, kdy byl člen naposledy vidět.</summary>
        public long LastSeenUnix { get; set; }

        /// <summary>
        /// Writes every field except LastSeenUnix, which ClanWire.WriteLastSeen sends in its own
        /// block after all other ClanState data.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(AccountId);
            writer.Write(Nickname ?? string.Empty);
            writer.Write(Role);
            writer.Write(Level);
            writer.Write(Rank);
            writer.Write(RankPoints);
            writer.Write(JoinedUnix);
            writer.Write(Online);
            writer.Write(TaxPaid);
            writer.Write(Deposited);
            writer.Write(PayoutsReceived);
            writer.Write(EligiblePayout);
        }

        /// <summary>
        /// LastSeenUnix stays 0 here; ClanWire.ReadLastSeen fills it in afterwards if the stream
        /// carries the block.
        /// </summary>
        public static ClanMemberEntry ReadFrom(BinaryReader reader)
        {
            return new ClanMemberEntry
            {
                AccountId = reader.ReadInt64(),
                Nickname = reader.ReadString(),
                Role = reader.ReadByte(),
                Level = reader.ReadInt32(),
                Rank = reader.ReadInt32(),
                RankPoints = reader.ReadInt64(),
                JoinedUnix = reader.ReadInt64(),
                Online = reader.ReadBoolean(),
                TaxPaid = reader.ReadInt64(),
                Deposited = reader.ReadInt64(),
                PayoutsReceived = reader.ReadInt64(),
                EligiblePayout = reader.ReadInt64()
            };
        }
    }

    /// <summary>
    /// Used both for applications a clan has received and for the applications the player has sent,
    /// so both lists share this layout.
    /// </summary>
    public class ClanApplicationEntry
    {
        public long ClanId { get; set; }
        public string ClanTag { get; set; } = string.Empty;
        public string ClanName { get; set; } = string.Empty;
        public long AccountId { get; set; }
        public string Nickname { get; set; } = string.Empty;
        public int Level { get; set; }
        public int Rank { get; set; }
        public string Message { get; set; } = string.Empty;
        public long CreatedUnix { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ClanId);
            writer.Write(ClanTag ?? string.Empty);
            writer.Write(ClanName ?? string.Empty);
            writer.Write(AccountId);
            writer.Write(Nickname ?? string.Empty);
            writer.Write(Level);
            writer.Write(Rank);
            writer.Write(Message ?? string.Empty);
            writer.Write(CreatedUnix);
        }

        public static ClanApplicationEntry ReadFrom(BinaryReader reader)
        {
            return new ClanApplicationEntry
            {
                ClanId = reader.ReadInt64(),
                ClanTag = reader.ReadString(),
                ClanName = reader.ReadString(),
                AccountId = reader.ReadInt64(),
                Nickname = reader.ReadString(),
                Level = reader.ReadInt32(),
                Rank = reader.ReadInt32(),
                Message = reader.ReadString(),
                CreatedUnix = reader.ReadInt64()
            };
        }
    }

    /// <summary>
    /// One clan log line: a Unix timestamp, a raw kind byte and free text, written in that order.
    /// </summary>
    public class ClanLogEntry
    {
        public long Unix { get; set; }
        public byte Kind { get; set; }
        public string Text { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Unix);
            writer.Write(Kind);
            writer.Write(Text ?? string.Empty);
        }

        public static ClanLogEntry ReadFrom(BinaryReader reader)
        {
            return new ClanLogEntry
            {
                Unix = reader.ReadInt64(),
                Kind = reader.ReadByte(),
                Text = reader.ReadString()
            };
        }
    }

    /// <summary>
    /// Shared by ClanState.Relations and ClanState.RelationRequests.
    /// </summary>
    public class ClanRelationEntry
    {
        public long ClanId { get; set; }
        public string Tag { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public byte Kind { get; set; }
        public long SinceUnix { get; set; }
        /// <summary>Vztah navrhla druhá strana.</summary>
        public bool Incoming { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(ClanId);
            writer.Write(Tag ?? string.Empty);
            writer.Write(Name ?? string.Empty);
            writer.Write(Kind);
            writer.Write(SinceUnix);
            writer.Write(Incoming);
        }

        public static ClanRelationEntry ReadFrom(BinaryReader reader)
        {
            return new ClanRelationEntry
            {
                ClanId = reader.ReadInt64(),
                Tag = reader.ReadString(),
                Name = reader.ReadString(),
                Kind = reader.ReadByte(),
                SinceUnix = reader.ReadInt64(),
                Incoming = reader.ReadBoolean()
            };
        }
    }

    /// <summary>
    /// Helpers used only by ClanState to write count-prefixed lists and the trailing last-seen
    /// block.
    /// </summary>
    internal static class ClanWire
    {
        /// <summary>
        /// Writes one Int64 per member, in the same order as the Members list, so values are
        /// matched to members by position.
        /// </summary>
        public static void WriteLastSeen(BinaryWriter writer, List<ClanMemberEntry> members)
        {
            writer.Write(members.Count);
            foreach (ClanMemberEntry member in members)
            {
                writer.Write(member.LastSeenUnix);
            }
        }

        public static void ReadLastSeen(BinaryReader reader, List<ClanMemberEntry> members)
        {
            // If fewer than 4 bytes remain, the block is treated as absent and all members keep
            // LastSeenUnix 0. Like ClanAction's Arg4, this needs a seekable stream.
            if (reader.BaseStream.Position + 4 > reader.BaseStream.Length)
            {
                return;
            }
            int count = reader.ReadInt32();
            // Stops as soon as fewer than 8 bytes remain, so a truncated block fills only the
            // members it reaches and never throws.
            for (int i = 0; i < count && reader.BaseStream.Position + 8 <= reader.BaseStream.Length; i++)
            {
                long seen = reader.ReadInt64();
                // Extra values are still consumed but dropped. With a count of 3 and 2 members,
                // the third value is read and discarded.
                if (i < members.Count)
                {
                    members[i].LastSeenUnix = seen;
                }
            }
        }

        public static void WriteList<T>(BinaryWriter writer, List<T> list, Action<T, BinaryWriter> write)
        {
            writer.Write(list.Count);
            foreach (T item in list)
            {
                write(item, writer);
            }
        }

        /// <summary>
        /// The capacity is clamped only for preallocation: a count of 5000 reserves 1024 slots, yet
        /// the loop still reads 5000 items. A negative count gives capacity 0 and reads nothing.
        /// </summary>
        public static List<T> ReadList<T>(BinaryReader reader, Func<BinaryReader, T> read)
        {
            int count = reader.ReadInt32();
            List<T> list = new List<T>(Math.Max(0, Math.Min(count, 1024)));
            for (int i = 0; i < count; i++)
            {
                list.Add(read(reader));
            }
            return list;
        }
    }

    /// <summary>
    /// The full clan view sent to one player: the clan summary, their role, the bank, six lists
    /// and, last, the members' last-seen times.
    /// </summary>
    public class ClanState : IWireMessage
    {
        public bool InClan { get; set; }
        public ClanSummary Clan { get; set; } = new ClanSummary();
        public byte MyRole { get; set; }
        public long BankCredits { get; set; }
        public List<ClanMemberEntry> Members { get; set; } = new List<ClanMemberEntry>();
        /// <summary>Žádosti o vstup do klanu.</summary>
        public List<ClanApplicationEntry> Applications { get; set; } = new List<ClanApplicationEntry>();
        /// <summary>Záznamy klanového logu.</summary>
        public List<ClanLogEntry> Log { get; set; } = new List<ClanLogEntry>();
        public List<ClanRelationEntry> Relations { get; set; } = new List<ClanRelationEntry>();
        /// <summary>Čekající návrhy vztahů.</summary>
        public List<ClanRelationEntry> RelationRequests { get; set; } = new List<ClanRelationEntry>();
        /// <summary>Moje odeslané žádosti do klanů.</summary>
        public List<ClanApplicationEntry> MyApplications { get; set; } = new List<ClanApplicationEntry>();

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(InClan);
            // The summary is written even when InClan is false, so Clan and every list must be
            // non-null or writing throws NullReferenceException.
            Clan.WriteTo(writer);
            writer.Write(MyRole);
            writer.Write(BankCredits);
            ClanWire.WriteList(writer, Members, (m, w) => m.WriteTo(w));
            ClanWire.WriteList(writer, Applications, (a, w) => a.WriteTo(w));
            ClanWire.WriteList(writer, Log, (e, w) => e.WriteTo(w));
            ClanWire.WriteList(writer, Relations, (r, w) => r.WriteTo(w));
            ClanWire.WriteList(writer, RelationRequests, (r, w) => r.WriteTo(w));
            ClanWire.WriteList(writer, MyApplications, (a, w) => a.WriteTo(w));
            // Written after every other field so that ReadFrom can treat it as optional trailing
            // data.
            ClanWire.WriteLastSeen(writer, Members);
        }

        public static ClanState ReadFrom(BinaryReader reader)
        {
            // The initializer reads in textual order, which matches WriteTo. Members and
            // Applications, and also Relations and RelationRequests, have the same layout, so
            // swapping either pair would decode silently into the wrong lists.
            ClanState state = new ClanState
            {
                InClan = reader.ReadBoolean(),
                Clan = ClanSummary.ReadFrom(reader),
                MyRole = reader.ReadByte(),
                BankCredits = reader.ReadInt64(),
                Members = ClanWire.ReadList(reader, ClanMemberEntry.ReadFrom),
                Applications = ClanWire.ReadList(reader, ClanApplicationEntry.ReadFrom),
                Log = ClanWire.ReadList(reader, ClanLogEntry.ReadFrom),
                Relations = ClanWire.ReadList(reader, ClanRelationEntry.ReadFrom),
                RelationRequests = ClanWire.ReadList(reader, ClanRelationEntry.ReadFrom),
                MyApplications = ClanWire.ReadList(reader, ClanApplicationEntry.ReadFrom)
            };
            // Must run after Members has been read, because it assigns the values to existing
            // members by index.
            ClanWire.ReadLastSeen(reader, state.Members);
            return state;
        }
    }
}
