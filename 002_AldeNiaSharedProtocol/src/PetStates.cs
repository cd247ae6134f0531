using System.Collections.Generic;

namespace AldeNia.Shared.Protocol;

/// <summary>
/// Snapshot of your player-owned pet. The server filters by map and by owner's Client id.
/// </summary>
public class PetState
{
    public int PetId { get; set; }
    public int OwnerEntityId { get; set; }
    public string Name { get; set; } = string.Empty;
    public float X { get; set; }
    public float Y { get; set; }
    public float HeadingDegrees { get; set; }
    public float Hp { get; set; }
    public float MaxHp { get; set; }
    public float Shield { get; set; }
    public float MaxShield { get; set; }
    /// <summary>The mode the player picked.</summary>
    public PetMode Mode { get; set; } = PetMode.Defend;
    public float Damage { get; set; }
    /// <summary>The owner's current X: lets the client place the pet against the player's
    /// smoothed drawn position instead of the server's slightly older one.</summary>
    public float OwnerX { get; set; }
    public float OwnerY { get; set; }
    /// <summary>The pet's level (0 = not levelled yet).</summary>
    public int Level { get; set; }
    /// <summary>True while the pet is picking up a cube that was fed to it.</summary>
    public bool Fetching { get; set; }
    /// <summary>Seconds left on the kamikaze cooldown. 0 = ready.</summary>
    public float KamikazeCooldownLeft { get; set; }
    /// <summary>Seconds left on the scout cooldown (between scout triggers).</summary>
    public float ScoutCooldownLeft { get; set; }
    /// <summary>What the pet is actually doing this instant (=Mode, or a reaction).</summary>
    public PetMode ActiveMode { get; set; } = PetMode.Defend;
    /// <summary>Whether kamikaze auto-triggers on a high-value / high-numbers enemy.</summary>
    public bool AutoKamikaze { get; set; } = true;

    /// <summary>
    /// Writes only the fixed per-pet fields. PetStates appends the newer fields in separate
    /// trailing blocks after every pet.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(PetId);
        writer.Write(OwnerEntityId);
        writer.Write(X);
        writer.Write(Y);
        writer.Write(HeadingDegrees);
        writer.Write(Hp);
        writer.Write(MaxHp);
        writer.Write(Shield);
        writer.Write(MaxShield);
        writer.Write(Name ?? string.Empty);
    }

    // Damage, Mode and the owner position travel on the batch; they are optional so an
    // older build still parses.
    public static PetState ReadFrom(System.IO.BinaryReader reader) => new()
    {
        PetId = reader.ReadInt32(),
        OwnerEntityId = reader.ReadInt32(),
        X = reader.ReadSingle(),
        Y = reader.ReadSingle(),
        HeadingDegrees = reader.ReadSingle(),
        Hp = reader.ReadSingle(),
        MaxHp = reader.ReadSingle(),
        Shield = reader.ReadSingle(),
        MaxShield = reader.ReadSingle(),
        Name = reader.ReadString(),
    };
}

/// <summary>
/// The pets on one map, sent once per simulation tick.
/// </summary>
public class PetStates : IWireMessage
{
    public double ServerTime { get; set; }
    public List<PetState> Pets { get; set; } = new();

    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(ServerTime);
        writer.Write(Pets.Count);
        foreach (var p in Pets) p.WriteTo(writer);
        // The trailing blocks go pet by pet in the order of Pets. PetStates.ReadFrom checks for
        // each whole block by its byte size, so these sizes must not change: Damage 4, owner
        // position 8, Level 4, Fetching 1, modes plus cooldown 6, AutoKamikaze 1, scout 4.
        foreach (var p in Pets) writer.Write(p.Damage);
        foreach (var p in Pets) { writer.Write(p.OwnerX); writer.Write(p.OwnerY); }
        foreach (var p in Pets) writer.Write(p.Level);
        foreach (var p in Pets) writer.Write(p.Fetching);
        foreach (var p in Pets) { writer.Write((byte)p.Mode); writer.Write(p.KamikazeCooldownLeft); writer.Write((byte)p.ActiveMode); }
        foreach (var p in Pets) writer.Write(p.AutoKamikaze);
        foreach (var p in Pets) writer.Write(p.ScoutCooldownLeft);
    }

    /// <summary>True when the owner positions rode along in this batch.</summary>
    public bool HasOwnerPositions { get; set; }

    /// <summary>
    /// Each optional block is read only when the stream can seek and still holds the full block.
    /// For example, with 3 pets the owner-position block needs 24 remaining bytes.
    /// </summary>
    public static PetStates ReadFrom(System.IO.BinaryReader reader)
    {
        var msg = new PetStates { ServerTime = reader.ReadDouble() };
        var n = reader.ReadInt32();
        for (var i = 0; i < n; i++)
            msg.Pets.Add(PetState.ReadFrom(reader));
        // These trailing blocks are optional: an older build without them still parses.
        if (reader.BaseStream.CanSeek && reader.BaseStream.Length - reader.BaseStream.Position >= n * 4)
            foreach (var p in msg.Pets) p.Damage = reader.ReadSingle();
        // The n > 0 check keeps HasOwnerPositions false for an empty batch, even though a
        // zero-size block would technically fit.
        if (reader.BaseStream.CanSeek && n > 0 && reader.BaseStream.Length - reader.BaseStream.Position >= n * 8)
        {
            foreach (var p in msg.Pets) { p.OwnerX = reader.ReadSingle(); p.OwnerY = reader.ReadSingle(); }
            msg.HasOwnerPositions = true;
        }
        if (reader.BaseStream.CanSeek && n > 0 && reader.BaseStream.Length - reader.BaseStream.Position >= n * 4)
            foreach (var p in msg.Pets) p.Level = reader.ReadInt32();
        if (reader.BaseStream.CanSeek && n > 0 && reader.BaseStream.Length - reader.BaseStream.Position >= n)
            foreach (var p in msg.Pets) p.Fetching = reader.ReadBoolean();
        // Mode and ActiveMode are one byte each plus a 4-byte float, so the block needs n * 6
        // bytes. Byte values are cast to PetMode without any range check.
        if (reader.BaseStream.CanSeek && n > 0 && reader.BaseStream.Length - reader.BaseStream.Position >= n * 6)
            foreach (var p in msg.Pets)
            {
                p.Mode = (PetMode)reader.ReadByte();
                p.KamikazeCooldownLeft = reader.ReadSingle();
                p.ActiveMode = (PetMode)reader.ReadByte();
            }
        if (reader.BaseStream.CanSeek && n > 0 && reader.BaseStream.Length - reader.BaseStream.Position >= n)
            foreach (var p in msg.Pets) p.AutoKamikaze = reader.ReadBoolean();
        if (reader.BaseStream.CanSeek && n > 0 && reader.BaseStream.Length - reader.BaseStream.Position >= n * 4)
            foreach (var p in msg.Pets) p.ScoutCooldownLeft = reader.ReadSingle();
        return msg;
    }
}
