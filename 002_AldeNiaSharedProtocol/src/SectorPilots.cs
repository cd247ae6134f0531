/*
 * Lists the pilots in one map, each with account id, nickname, level, faction and group and mate
 * flags. Two trailing sections follow: country and rank per pilot, then each pilot's group leader
 * account id. Each trailing section repeats the count and matches its entries to pilots by index.
 * ReadFrom reads a section only when its count fits in the remaining bytes, so a payload that ends
 * after the base list or after the country block still parses.
 */
using System.Collections.Generic;
using System.IO;

namespace AldeNia.Shared.Protocol;

public class SectorPilot
{
    public long AccountId { get; set; }
    public string Nickname { get; set; } = string.Empty;
    public int Level { get; set; }
    public string Faction { get; set; } = string.Empty;
    public bool InGroup { get; set; }
    public bool IsMate { get; set; }
    public string Country { get; set; } = string.Empty;
    public int Rank { get; set; }
    public long GroupLeaderAccountId { get; set; }
}

public class SectorPilots : IWireMessage
{
    public string MapLabel { get; set; } = string.Empty;
    public List<SectorPilot> Pilots { get; set; } = new();

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(MapLabel ?? string.Empty);
        writer.Write(Pilots.Count);
        foreach (var p in Pilots)
        {
            writer.Write(p.AccountId);
            writer.Write(p.Nickname ?? string.Empty);
            writer.Write(p.Level);
            writer.Write(p.Faction ?? string.Empty);
            writer.Write(p.InGroup);
            writer.Write(p.IsMate);
        }
        // Trailing sections, each with its own count, so a shorter payload
        // still reads.
        writer.Write(Pilots.Count);
        foreach (var p in Pilots)
        {
            writer.Write(p.Country ?? string.Empty);
            writer.Write(p.Rank);
        }
        writer.Write(Pilots.Count);
        foreach (var p in Pilots)
        {
            writer.Write(p.GroupLeaderAccountId);
        }
    }

    public static SectorPilots ReadFrom(BinaryReader reader)
    {
        var result = new SectorPilots { MapLabel = reader.ReadString() };
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            result.Pilots.Add(new SectorPilot
            {
                AccountId = reader.ReadInt64(),
                Nickname = reader.ReadString(),
                Level = reader.ReadInt32(),
                Faction = reader.ReadString(),
                InGroup = reader.ReadBoolean(),
                IsMate = reader.ReadBoolean()
            });
        }
        // Four bytes must remain for the section's Int32 count, and the loop also stops once the
        // stream runs out. Entries past the pilot list are read and dropped: with 3 pilots and a
        // count of 5, entries 3 and 4 are consumed but not stored.
        if (reader.BaseStream.Position + 4 <= reader.BaseStream.Length)
        {
            int extras = reader.ReadInt32();
            for (int i = 0; i < extras && reader.BaseStream.Position < reader.BaseStream.Length; i++)
            {
                string country = reader.ReadString();
                int rank = reader.ReadInt32();
                if (i < result.Pilots.Count)
                {
                    result.Pilots[i].Country = country;
                    result.Pilots[i].Rank = rank;
                }
            }
        }
        if (reader.BaseStream.Position + 4 <= reader.BaseStream.Length)
        {
            int leaders = reader.ReadInt32();
            // Each leader id needs eight bytes, so the loop stops when fewer remain instead of
            // reading a partial Int64.
            for (int i = 0; i < leaders && reader.BaseStream.Position + 8 <= reader.BaseStream.Length; i++)
            {
                long leaderId = reader.ReadInt64();
                if (i < result.Pilots.Count)
                {
                    result.Pilots[i].GroupLeaderAccountId = leaderId;
                }
            }
        }
        return result;
    }
}
