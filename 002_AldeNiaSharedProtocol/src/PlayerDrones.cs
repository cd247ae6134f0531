using System;
using System.Collections.Generic;

namespace AldeNia.Shared.Protocol;

/// <summary>Compact defensive-drone visual state for all players on a map.</summary>
public class PlayerDrones : IWireMessage
{
    /// <summary>
    /// Each entry here is one player; every other list below is read by the same index. Only
    /// DefensiveDroneCounts must be at least as long as this list, because the writer indexes it
    /// without a bound check.
    /// </summary>
    public List<int> EntityIds { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: number of defensive drone slots the player has equipped (0–5).</summary>
    public List<byte> DefensiveDroneCounts { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: ISO-3166 alpha-2 country code, or empty for default.</summary>
    public List<string> CountryCodes { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: 0 = no clan.</summary>
    public List<long> ClanIds { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: clan tag, empty when none.</summary>
    public List<string> ClanTags { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: compact visual drone kind ids.</summary>
    public List<byte[]> DroneKinds { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: primary laser width multiplier.</summary>
    public List<float> LaserWidthScales { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: primary laser programmable style.</summary>
    public List<byte> LaserStyles { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: drone laser style and width.</summary>
    public List<byte> AttackDroneLaserStyles { get; set; } = new();
    public List<float> AttackDroneLaserWidthScales { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: primary shield style and drone shield style.</summary>
    public List<byte> ShieldStyles { get; set; } = new();
    public List<byte> AttackDroneShieldStyles { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: visual ship-kind ids.</summary>
    public List<byte> ShipKinds { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: drone mode light ids.</summary>
    public List<byte> DroneLightStyles { get; set; } = new();

    /// <summary>Parallel to <see cref="EntityIds"/>: defensive drone phase/roll ids.</summary>
    public List<byte> DronePhases { get; set; } = new();

    /// <summary>
    /// Writes one block per field, each covering every entity, in a fixed order that ReadFrom
    /// mirrors. Shorter optional lists are padded with defaults, so each block always has exactly
    /// EntityIds.Count entries.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(EntityIds.Count);
        for (var i = 0; i < EntityIds.Count; i++)
        {
            writer.Write(EntityIds[i]);
            writer.Write(DefensiveDroneCounts[i]);
        }
        // Every block after the first is optional for the reader. Appending a new block at the end
        // keeps older readers working, but reordering blocks breaks them.
        for (var i = 0; i < EntityIds.Count; i++)
            writer.Write(i < CountryCodes.Count ? CountryCodes[i] : string.Empty);
        for (var i = 0; i < EntityIds.Count; i++)
        {
            writer.Write(i < ClanIds.Count ? ClanIds[i] : 0L);
            // A null tag is written as empty, because BinaryWriter.Write(string) throws on null.
            writer.Write(i < ClanTags.Count ? ClanTags[i] ?? string.Empty : string.Empty);
        }
        for (var i = 0; i < EntityIds.Count; i++)
        {
            // Each kind list is capped at 8 bytes and sent with a one-byte length prefix. For
            // example, 10 kinds send count 8 followed by the first 8 bytes.
            var kinds = i < DroneKinds.Count && DroneKinds[i] != null ? DroneKinds[i] : Array.Empty<byte>();
            var count = Math.Min(kinds.Length, 8);
            writer.Write((byte)count);
            writer.Write(kinds, 0, count);
        }
        for (var i = 0; i < EntityIds.Count; i++)
            writer.Write(i < LaserWidthScales.Count ? LaserWidthScales[i] : 1f);
        for (var i = 0; i < EntityIds.Count; i++)
            writer.Write(i < LaserStyles.Count ? LaserStyles[i] : (byte)0);
        for (var i = 0; i < EntityIds.Count; i++)
        {
            writer.Write(i < AttackDroneLaserStyles.Count ? AttackDroneLaserStyles[i] : (byte)0);
            writer.Write(i < AttackDroneLaserWidthScales.Count ? AttackDroneLaserWidthScales[i] : 1f);
        }
        for (var i = 0; i < EntityIds.Count; i++)
        {
            writer.Write(i < ShieldStyles.Count ? ShieldStyles[i] : (byte)0);
            writer.Write(i < AttackDroneShieldStyles.Count ? AttackDroneShieldStyles[i] : (byte)0);
        }
        for (var i = 0; i < EntityIds.Count; i++)
            writer.Write(i < ShipKinds.Count ? ShipKinds[i] : (byte)0);
        for (var i = 0; i < EntityIds.Count; i++)
            writer.Write(i < DroneLightStyles.Count ? DroneLightStyles[i] : (byte)0);
        for (var i = 0; i < EntityIds.Count; i++)
            writer.Write(i < DronePhases.Count ? DronePhases[i] : (byte)0);
    }

    /// <summary>
    /// A block is read only if bytes remain in the stream, so a message from an older writer stops
    /// cleanly. A block that is cut off partway still throws EndOfStreamException.
    /// </summary>
    public static PlayerDrones ReadFrom(System.IO.BinaryReader reader)
    {
        var msg = new PlayerDrones();
        // n is not bounded. A negative value reads no entries, and a large one reads until the
        // stream runs out.
        var n = reader.ReadInt32();
        for (var i = 0; i < n; i++)
        {
            msg.EntityIds.Add(reader.ReadInt32());
            msg.DefensiveDroneCounts.Add(reader.ReadByte());
        }
        // Optional trailing blocks for protocol-drift tolerance.
        if (reader.BaseStream.Position < reader.BaseStream.Length)
            for (var i = 0; i < n; i++) msg.CountryCodes.Add(reader.ReadString());
        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            for (var i = 0; i < n; i++)
            {
                msg.ClanIds.Add(reader.ReadInt64());
                msg.ClanTags.Add(reader.ReadString());
            }
        }
        if (reader.BaseStream.Position < reader.BaseStream.Length)
            for (var i = 0; i < n; i++)
            {
                var count = reader.ReadByte();
                msg.DroneKinds.Add(reader.ReadBytes(count));
            }
        if (reader.BaseStream.Position < reader.BaseStream.Length)
            for (var i = 0; i < n; i++) msg.LaserWidthScales.Add(reader.ReadSingle());
        if (reader.BaseStream.Position < reader.BaseStream.Length)
            for (var i = 0; i < n; i++) msg.LaserStyles.Add(reader.ReadByte());
        if (reader.BaseStream.Position < reader.BaseStream.Length)
            for (var i = 0; i < n; i++)
            {
                msg.AttackDroneLaserStyles.Add(reader.ReadByte());
                msg.AttackDroneLaserWidthScales.Add(reader.ReadSingle());
            }
        if (reader.BaseStream.Position < reader.BaseStream.Length)
            for (var i = 0; i < n; i++)
            {
                msg.ShieldStyles.Add(reader.ReadByte());
                msg.AttackDroneShieldStyles.Add(reader.ReadByte());
            }
        if (reader.BaseStream.Position < reader.BaseStream.Length)
            for (var i = 0; i < n; i++) msg.ShipKinds.Add(reader.ReadByte());
        if (reader.BaseStream.Position < reader.BaseStream.Length)
            for (var i = 0; i < n; i++) msg.DroneLightStyles.Add(reader.ReadByte());
        if (reader.BaseStream.Position < reader.BaseStream.Length)
            for (var i = 0; i < n; i++) msg.DronePhases.Add(reader.ReadByte());
        return msg;
    }
}
