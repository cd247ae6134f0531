/*
 * Describes the leaderboard and online-player messages. LeaderboardData carries ranked pilot rows,
 * an optional breakdown of the requesting pilot's own stats with NPC kills per kind, country
 * strings parallel to the rows, and the server's scoring multipliers. Its ReadFrom always reads
 * the rows, then reads each later section only when bytes remain. A shorter payload therefore
 * decodes with no Self, no countries and zero multipliers. OnlinePlayersData is a plain
 * count-prefixed list of OnlinePlayerEntry rows with no optional parts.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AldeNia.Shared.Protocol
{
    public class LeaderboardEntry
    {
        public string Nickname { get; set; } = string.Empty;
        public string Faction { get; set; } = "ZEMĚ";
        public int Rank { get; set; }
        public int Level { get; set; }
        public int RankPoints { get; set; }
        public bool IsAdmin { get; set; }
        /// <summary>Currently logged in on the world server.</summary>
        public bool IsOnline { get; set; }

        /// <summary>
        /// Wire order is nickname, faction, three ints, then two one-byte flags. ReadFrom mirrors
        /// it and has no optional fields.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Nickname);
            writer.Write(Faction);
            writer.Write(Rank);
            writer.Write(Level);
            writer.Write(RankPoints);
            writer.Write(IsAdmin);
            writer.Write(IsOnline);
        }

        public static LeaderboardEntry ReadFrom(BinaryReader reader)
        {
            return new LeaderboardEntry
            {
                Nickname = reader.ReadString(),
                Faction = reader.ReadString(),
                Rank = reader.ReadInt32(),
                Level = reader.ReadInt32(),
                RankPoints = reader.ReadInt32(),
                IsAdmin = reader.ReadBoolean(),
                IsOnline = reader.ReadBoolean()
            };
        }
    }

    public class OnlinePlayersData : IWireMessage
    {
        // Every logged-in pilot in the world: nick, rank (admin flag included).
        public List<OnlinePlayerEntry> Players { get; set; } = new List<OnlinePlayerEntry>();

        /// <summary>
        /// Framing is a four-byte count followed by each entry. A negative count read back gives an
        /// empty list.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Players.Count);
            foreach (OnlinePlayerEntry entry in Players)
            {
                entry.WriteTo(writer);
            }
        }

        public static OnlinePlayersData ReadFrom(BinaryReader reader)
        {
            OnlinePlayersData data = new OnlinePlayersData();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                data.Players.Add(OnlinePlayerEntry.ReadFrom(reader));
            }
            return data;
        }
    }

    public class OnlinePlayerEntry
    {
        public string Nickname { get; set; } = string.Empty;
        public string Faction { get; set; } = "ZEMĚ";
        public int Rank { get; set; }
        public int Level { get; set; }
        public bool IsAdmin { get; set; }

        /// <summary>
        /// Same leading fields as LeaderboardEntry but without RankPoints and IsOnline, so the two
        /// row types cannot be swapped on the wire.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Nickname);
            writer.Write(Faction);
            writer.Write(Rank);
            writer.Write(Level);
            writer.Write(IsAdmin);
        }

        public static OnlinePlayerEntry ReadFrom(BinaryReader reader)
        {
            return new OnlinePlayerEntry
            {
                Nickname = reader.ReadString(),
                Faction = reader.ReadString(),
                Rank = reader.ReadInt32(),
                Level = reader.ReadInt32(),
                IsAdmin = reader.ReadBoolean()
            };
        }
    }

    public class NpcKillStat
    {
        public byte Kind { get; set; }
        public int Count { get; set; }
        public int PointsPerKill { get; set; }

        /// <summary>
        /// Nine bytes per stat: a one-byte kind and two ints.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Kind);
            writer.Write(Count);
            writer.Write(PointsPerKill);
        }

        public static NpcKillStat ReadFrom(BinaryReader reader)
        {
            return new NpcKillStat
            {
                Kind = reader.ReadByte(),
                Count = reader.ReadInt32(),
                PointsPerKill = reader.ReadInt32()
            };
        }
    }

    /// <summary>
    /// The client's own row, broken down stat by stat - so the profile screen
    /// shows exactly what the leaderboard weighs.
    /// </summary>
    public class RankBreakdown
    {
        public long Xp { get; set; }
        public int Honor { get; set; }
        public int Level { get; set; }
        public int DaysSinceRegister { get; set; }
        public int NpcKills { get; set; }
        public int NpcKillPoints { get; set; }
        public List<NpcKillStat> NpcKillsByKind { get; set; } = new List<NpcKillStat>();
        public int PvpKills { get; set; }
        public int RankPoints { get; set; }
        public int Rank { get; set; }

        /// <summary>
        /// NpcKillsByKind goes last, after Rank, even though it is declared earlier. ReadFrom reads
        /// the nine fixed fields (8 + 8×4 = 40 bytes) before the list count.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Xp);
            writer.Write(Honor);
            writer.Write(Level);
            writer.Write(DaysSinceRegister);
            writer.Write(NpcKills);
            writer.Write(NpcKillPoints);
            writer.Write(PvpKills);
            writer.Write(RankPoints);
            writer.Write(Rank);
            writer.Write(NpcKillsByKind.Count);
            foreach (NpcKillStat stat in NpcKillsByKind)
            {
                stat.WriteTo(writer);
            }
        }

        public static RankBreakdown ReadFrom(BinaryReader reader)
        {
            RankBreakdown result = new RankBreakdown
            {
                Xp = reader.ReadInt64(),
                Honor = reader.ReadInt32(),
                Level = reader.ReadInt32(),
                DaysSinceRegister = reader.ReadInt32(),
                NpcKills = reader.ReadInt32(),
                NpcKillPoints = reader.ReadInt32(),
                PvpKills = reader.ReadInt32(),
                RankPoints = reader.ReadInt32(),
                Rank = reader.ReadInt32()
            };
            int stats = reader.ReadInt32();
            for (int i = 0; i < stats; i++)
            {
                result.NpcKillsByKind.Add(NpcKillStat.ReadFrom(reader));
            }
            return result;
        }
    }

    public class LeaderboardData : IWireMessage
    {
        public List<LeaderboardEntry> Pilots { get; set; } = new List<LeaderboardEntry>();
        /// <summary>
        /// Null when no breakdown is sent; WriteTo marks its presence with a leading bool.
        /// </summary>
        public RankBreakdown Self { get; set; }

        // The server's point multipliers, so every screen renders a rank the
        // same way.
        public int XpPerPoint { get; set; }
        public int HonorPerPoint { get; set; }
        public int LevelPoints { get; set; }
        public int DayPoints { get; set; }
        public int PvpKillPoints { get; set; }

        // Parallel to Pilots[i] - empty when the server sent no flags (an old
        // build).
        public List<string> PilotCountries { get; set; } = new List<string>();

        /// <summary>
        /// Order: pilot count and rows, a Self presence flag and the optional breakdown, the
        /// country count and strings, then five multiplier ints. ReadFrom's length checks depend on
        /// this order.
        /// </summary>
        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(Pilots.Count);
            foreach (LeaderboardEntry entry in Pilots)
            {
                entry.WriteTo(writer);
            }
            writer.Write(Self != null);
            if (Self != null)
            {
                Self.WriteTo(writer);
            }
            writer.Write(PilotCountries.Count);
            foreach (string country in PilotCountries)
            {
                // Null countries become empty strings, so the string write does not throw and the
                // list keeps one entry per written country.
                writer.Write(country ?? string.Empty);
            }
            writer.Write(XpPerPoint);
            writer.Write(HonorPerPoint);
            writer.Write(LevelPoints);
            writer.Write(DayPoints);
            writer.Write(PvpKillPoints);
        }

        public static LeaderboardData ReadFrom(BinaryReader reader)
        {
            LeaderboardData data = new LeaderboardData();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                data.Pilots.Add(LeaderboardEntry.ReadFrom(reader));
            }
            // If the stream ends right after the rows, hasSelf is false without reading anything,
            // because the && skips ReadBoolean.
            bool hasSelf = reader.BaseStream.Position < reader.BaseStream.Length && reader.ReadBoolean();
            if (hasSelf)
            {
                data.Self = RankBreakdown.ReadFrom(reader);
            }
            // The country list is a later addition - an old server simply
            // stops the payload here, so missing means "no flags".
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // If any byte remains, the whole country block is read: a count and then that many
                // length-prefixed strings.
                int countries = reader.ReadInt32();
                for (int i = 0; i < countries; i++)
                {
                    data.PilotCountries.Add(reader.ReadString());
                }
            }
            // The scoring block is newer still; an old server stops before it.
            if (reader.BaseStream.Position + 5 * 4 <= reader.BaseStream.Length)
            {
                // This block is read only when all five four-byte ints (20 bytes) remain;
                // otherwise every multiplier stays 0.
                data.XpPerPoint = reader.ReadInt32();
                data.HonorPerPoint = reader.ReadInt32();
                data.LevelPoints = reader.ReadInt32();
                data.DayPoints = reader.ReadInt32();
                data.PvpKillPoints = reader.ReadInt32();
            }
            return data;
        }
    }
}
