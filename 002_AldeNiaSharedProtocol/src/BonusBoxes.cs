/*
 * Moves one map's box list and collection state as a fixed binary layout, so WriteTo and ReadFrom
 * must keep the same field order. The reader treats the collecting list, the orb box ids and the
 * drone flag as optional trailing blocks, each read only while bytes remain, so a shorter packet
 * leaves them empty or false.
 */
using System.Collections.Generic;

namespace AldeNia.Shared.Protocol;

/// <summary>
/// Each entry travels as Id, X and Y, twelve bytes in all.
/// </summary>
public class BonusBoxEntry
{
    public int Id { get; set; }
    public float X { get; set; }
    public float Y { get; set; }
}

/// <summary>
/// Each entry travels as two ints and two floats, sixteen bytes.
/// </summary>
public class BonusBoxCollecting
{
    public int BoxId { get; set; }
    public int CollectorEntityId { get; set; }
    public float SecondsLeft { get; set; }
    public float DurationSeconds { get; set; }
}

/// <summary>Live Box inventory for one map.</summary>
public class BonusBoxes : IWireMessage
{
    public string MapId { get; set; } = string.Empty;
    public List<BonusBoxEntry> Boxes { get; set; } = new();
    /// <summary>
    /// Written straight after the box list and always read, unlike the trailing blocks.
    /// </summary>
    public int CollectedBoxId { get; set; }
    public int CollectorEntityId { get; set; }
    public List<BonusBoxCollecting> Collecting { get; set; } = new();
    public List<int> OrbBoxIds { get; set; } = new();
    /// <summary>True when the collected box was taken by an auto-collect drone.</summary>
    public bool CollectedByDrone { get; set; }

    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(MapId);
        // The count prefix tells ReadFrom how many entries to loop over; a zero count writes no
        // entries.
        writer.Write(Boxes.Count);
        foreach (var b in Boxes)
        {
            writer.Write(b.Id);
            writer.Write(b.X);
            writer.Write(b.Y);
        }
        writer.Write(CollectedBoxId);
        writer.Write(CollectorEntityId);
        writer.Write(Collecting.Count);
        foreach (var c in Collecting)
        {
            writer.Write(c.BoxId);
            writer.Write(c.CollectorEntityId);
            writer.Write(c.SecondsLeft);
            writer.Write(c.DurationSeconds);
        }
        // Written after the collecting list, so a reader must consume that block first.
        writer.Write(OrbBoxIds.Count);
        foreach (var id in OrbBoxIds) writer.Write(id);
        // Last field, so a packet that ends right after CollectorEntityId reads back with
        // Collecting empty, OrbBoxIds empty and CollectedByDrone false.
        writer.Write(CollectedByDrone);
    }

    public static BonusBoxes ReadFrom(System.IO.BinaryReader reader)
    {
        var msg = new BonusBoxes { MapId = reader.ReadString() };
        var count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            msg.Boxes.Add(new BonusBoxEntry
            {
                Id = reader.ReadInt32(),
                X = reader.ReadSingle(),
                Y = reader.ReadSingle(),
            });
        }
        msg.CollectedBoxId = reader.ReadInt32();
        msg.CollectorEntityId = reader.ReadInt32();
        // Checks only that one byte remains, not that the whole block fits; if fewer bytes remain
        // than the block needs, BinaryReader throws EndOfStreamException.
        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            var collecting = reader.ReadInt32();
            for (int i = 0; i < collecting; i++)
            {
                msg.Collecting.Add(new BonusBoxCollecting
                {
                    BoxId = reader.ReadInt32(),
                    CollectorEntityId = reader.ReadInt32(),
                    SecondsLeft = reader.ReadSingle(),
                    DurationSeconds = reader.ReadSingle(),
                });
            }
        }
        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            var orbs = reader.ReadInt32();
            for (int i = 0; i < orbs; i++) msg.OrbBoxIds.Add(reader.ReadInt32());
        }
        if (reader.BaseStream.Position < reader.BaseStream.Length)
            msg.CollectedByDrone = reader.ReadBoolean();
        return msg;
    }
}
