/*
 * Wire messages for pet control and pet events: the client sends SetPetMode, and the server
 * answers with the scout kinds it offers, pings for the current scout target and area-blast
 * results. Each type writes its fields with BinaryWriter in a fixed order, and its static ReadFrom
 * reads them back in that same order, so a change to one side must be mirrored on the other. Only
 * SetPetMode treats trailing fields as optional. The other readers expect a fixed layout and throw
 * at end of stream when bytes are missing.
 */
namespace AldeNia.Shared.Protocol;

/// <summary>
/// Sent as a single byte, so the numeric values are the wire format; reordering or renumbering
/// members changes what the other side reads.
/// </summary>
public enum PetMode : byte
{
    Off = 0,
    FollowHero = 1,
    Fixed = 2,
    Aggressive = 3,
    Defend = 4
}

public enum PetModeAction : byte
{
    KillAlongside = 0,
    KillToTheEnd = 1,
    FlyBack = 2,
}

/// <summary>Client → server: the pilot changed the pet's behaviour.</summary>
public class SetPetMode : IWireMessage
{
    public PetMode Mode { get; set; }
    public PetModeAction Action { get; set; }
    public byte ScoutKind { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write((byte)Mode);
        writer.Write((byte)Action);
        writer.Write(ScoutKind);
    }

    /// <summary>
    /// Mode is required. Action and ScoutKind are read only when the stream is seekable and a byte
    /// is left, so a 1-byte payload yields the given mode with KillAlongside and scout kind 0.
    /// </summary>
    public static SetPetMode ReadFrom(BinaryReader reader)
    {
        var msg = new SetPetMode { Mode = (PetMode)reader.ReadByte() };
        if (reader.BaseStream.CanSeek && reader.BaseStream.Length - reader.BaseStream.Position >= 1)
            msg.Action = (PetModeAction)reader.ReadByte();
        if (reader.BaseStream.CanSeek && reader.BaseStream.Length - reader.BaseStream.Position >= 1)
            msg.ScoutKind = reader.ReadByte();
        return msg;
    }
}

/// <summary>Server → client: the scout kinds the pet can be sent after, with their prices.</summary>
public class PetScoutKinds : IWireMessage
{
    /// <summary>(scout kind, catalogue price), menu order.</summary>
    public List<(byte Kind, int Price)> Kinds { get; set; } = new();

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(Kinds.Count);
        foreach (var (kind, price) in Kinds)
        {
            writer.Write(kind);
            writer.Write(price);
        }
    }

    public static PetScoutKinds ReadFrom(BinaryReader reader)
    {
        var msg = new PetScoutKinds();
        // An Int32 count is followed by 5 bytes per entry (byte kind, Int32 price), so two kinds
        // take 4 + 10 = 14 bytes. A zero or negative count yields an empty list.
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
            msg.Kinds.Add((reader.ReadByte(), reader.ReadInt32()));
        return msg;
    }
}

/// <summary>Server → client: the pet's current scout target, its position and the time left.</summary>
public class PetScoutPing : IWireMessage
{
    public int EnemyId { get; set; }
    public byte Kind { get; set; }
    public float X { get; set; }
    public float Y { get; set; }
    public float SecondsLeft { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(EnemyId);
        writer.Write(Kind);
        writer.Write(X);
        writer.Write(Y);
        writer.Write(SecondsLeft);
    }

    public static PetScoutPing ReadFrom(BinaryReader reader) => new()
    {
        EnemyId = reader.ReadInt32(),
        Kind = reader.ReadByte(),
        X = reader.ReadSingle(),
        Y = reader.ReadSingle(),
        SecondsLeft = reader.ReadSingle(),
    };
}

/// <summary>Server → client: a pet's area blast at a point, with the entities it hit and the damage each took.</summary>
public class PetBlast : IWireMessage
{
    public int PetId { get; set; }
    public float X { get; set; }
    public float Y { get; set; }
    public float Radius { get; set; }
    public List<(int EntityId, float Damage)> Hits { get; set; } = new();

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(PetId);
        writer.Write(X);
        writer.Write(Y);
        writer.Write(Radius);
        writer.Write(Hits.Count);
        foreach (var (entityId, damage) in Hits)
        {
            writer.Write(entityId);
            writer.Write(damage);
        }
    }

    public static PetBlast ReadFrom(BinaryReader reader)
    {
        var msg = new PetBlast
        {
            PetId = reader.ReadInt32(),
            X = reader.ReadSingle(),
            Y = reader.ReadSingle(),
            Radius = reader.ReadSingle(),
        };
        // Hits follow the 16-byte header as an Int32 count and 8 bytes per hit, so three hits make
        // a 4·4 + 4 + 3·8 = 44-byte payload.
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
            msg.Hits.Add((reader.ReadInt32(), reader.ReadSingle()));
        return msg;
    }
}
