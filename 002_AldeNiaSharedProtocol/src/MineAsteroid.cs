using System.Collections.Generic;
using System.IO;
using AldeNia.Shared.Simulation;

namespace AldeNia.Shared.Protocol;

/// <summary>The mining laser starting or stopping on one asteroid.</summary>
public class MineAsteroid : IWireMessage
{
    /// <summary>
    /// AsteroidId is an in-map asteroid id. Start true means the laser begins mining, false means
    /// it stops.
    /// </summary>
    public int AsteroidId { get; set; }
    public bool Start { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(AsteroidId);
        writer.Write(Start);
    }

    public static MineAsteroid ReadFrom(BinaryReader reader) => new()
    {
        AsteroidId = reader.ReadInt32(),
        Start = reader.ReadBoolean()
    };
}

/// <summary>
/// The live state of one asteroid. Miners and RequiredMiners travel in the optional trailing
/// section.
/// </summary>
public class AsteroidStateEntry
{
    public int Id { get; set; }
    public bool Alive { get; set; }
    /// <summary>
    /// This is the single-miner field. ReadFrom falls back to it when the Miners list is empty.
    /// </summary>
    public int MinerEntityId { get; set; }
    public byte Phase { get; set; }
    /// <summary>How long the current phase has left to run.</summary>
    public float SecondsLeft { get; set; }
    public float PhaseSeconds { get; set; }
    public List<int> Miners { get; set; } = new();
    /// <summary>
    /// Defaults to 1, so an asteroid from a payload without the trailing section needs one miner.
    /// </summary>
    public byte RequiredMiners { get; set; } = 1;
}

/// <summary>
/// Mining state for every asteroid on one map, plus the id of the one that just exploded.
/// </summary>
public class AsteroidStates : IWireMessage
{
    public string MapId { get; set; } = string.Empty;
    public List<AsteroidStateEntry> Asteroids { get; set; } = new();
    public int ExplodedId { get; set; }
    public float Range { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(MapId ?? string.Empty);
        writer.Write(Asteroids.Count);
        foreach (var a in Asteroids)
        {
            writer.Write(a.Id);
            writer.Write(a.Alive);
            writer.Write(a.MinerEntityId);
            writer.Write(a.Phase);
            writer.Write(a.SecondsLeft);
            writer.Write(a.PhaseSeconds);
        }
        writer.Write(ExplodedId);
        writer.Write(Range);
        // The group-lasers trailing section — a pre-group client never reads
        // past these, and this read tolerates a payload ending here too.
        foreach (var a in Asteroids)
        {
            writer.Write(a.RequiredMiners);
            // The miner count is capped at 16 and stored as a byte. With 20 miners, only the first
            // 16 ids are sent and the count byte reads 16.
            writer.Write((byte)System.Math.Min(a.Miners.Count, 16));
            for (int i = 0; i < a.Miners.Count && i < 16; i++)
            {
                writer.Write(a.Miners[i]);
            }
        }
    }

    public static AsteroidStates ReadFrom(BinaryReader reader)
    {
        var result = new AsteroidStates { MapId = reader.ReadString() };
        // Clamp the loop against a hostile stream rather than reading far
        // past the intended payload.
        int n = System.Math.Min(reader.ReadInt32(), 500);
        for (int i = 0; i < n; i++)
        {
            result.Asteroids.Add(new AsteroidStateEntry
            {
                Id = reader.ReadInt32(),
                Alive = reader.ReadBoolean(),
                MinerEntityId = reader.ReadInt32(),
                Phase = reader.ReadByte(),
                SecondsLeft = reader.ReadSingle(),
                PhaseSeconds = reader.ReadSingle()
            });
        }
        result.ExplodedId = reader.ReadInt32();
        result.Range = reader.ReadSingle();
        // Per asteroid: required count, miner count, ids. A pre-group payload
        // ends right after the explosion fields, so the read has to tolerate
        // its absence.
        if (reader.BaseStream.CanSeek
            && reader.BaseStream.Length - reader.BaseStream.Position >= 2 * result.Asteroids.Count
            && result.Asteroids.Count > 0)
        {
            foreach (var a in result.Asteroids)
            {
                a.RequiredMiners = reader.ReadByte();
                // The miner count is one byte, so at most 255 ids are read. The writer never sends
                // more than 16.
                int miners = reader.ReadByte();
                for (int m = 0; m < miners; m++)
                {
                    a.Miners.Add(reader.ReadInt32());
                }
            }
        }
        // Legacy source: a server that predates the miner-list layout still
        // sent one MinerEntityId per asteroid — fold it in when the list part
        // is missing or empty, so a client/server version skew degrades to
        // the old single-miner read instead of showing nobody mining.
        foreach (var a in result.Asteroids)
        {
            // Folding in the single miner id only when the list is empty keeps an asteroid from
            // being counted twice once a list is present.
            if (a.Miners.Count == 0 && a.MinerEntityId != 0)
            {
                a.Miners.Add(a.MinerEntityId);
            }
        }
        return result;
    }
}

/// <summary>One map's asteroid layout — positions, sizes and how each sprite
/// animates.</summary>
public class AsteroidLayoutMessage : IWireMessage
{
    /// <summary>
    /// The MapId of the layout. Spots keep their order on the wire.
    /// </summary>
    public string MapId { get; set; } = string.Empty;
    public List<AsteroidSpot> Spots { get; set; } = new();

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(MapId ?? string.Empty);
        writer.Write(Spots.Count);
        foreach (var spot in Spots)
        {
            // There are nine fields per spot. ReadFrom mirrors them in the same order and with the
            // same widths.
            writer.Write(spot.Id);
            writer.Write(spot.X);
            writer.Write(spot.Y);
            writer.Write(spot.Size);
            writer.Write(spot.Kind);
            writer.Write(spot.FramesPerSecond);
            writer.Write(spot.FrameOffset);
            writer.Write(spot.BobPhase);
            writer.Write(spot.Big);
        }
    }

    public static AsteroidLayoutMessage ReadFrom(BinaryReader reader)
    {
        var result = new AsteroidLayoutMessage { MapId = reader.ReadString() };
        // Unlike AsteroidStates, this count is not capped.
        int n = reader.ReadInt32();
        for (int i = 0; i < n; i++)
        {
            result.Spots.Add(new AsteroidSpot
            {
                Id = reader.ReadInt32(),
                X = reader.ReadSingle(),
                Y = reader.ReadSingle(),
                Size = reader.ReadSingle(),
                Kind = reader.ReadInt32(),
                FramesPerSecond = reader.ReadSingle(),
                FrameOffset = reader.ReadSingle(),
                BobPhase = reader.ReadSingle(),
                Big = reader.ReadBoolean()
            });
        }
        return result;
    }
}
