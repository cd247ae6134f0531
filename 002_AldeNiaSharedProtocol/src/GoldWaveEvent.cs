namespace AldeNia.Shared.Protocol;

/// <summary>Sent S→C when a Gold Streuner's EMP wave is created. Clients
/// spawn their own copy of the wave (same speed, same center) so their
/// rendered ring expands in lockstep with the host instead of waiting for
/// snapshot interpolation to catch up.</summary>
public class GoldWaveEvent : IWireMessage
{
    public int EnemyId { get; set; }
    public float X { get; set; }
    public float Y { get; set; }
    public float MaxRadius { get; set; }
    public float Speed { get; set; }
    public bool Red { get; set; }
    public bool Green { get; set; }
    public float ArcDirectionDegrees { get; set; }
    public float ArcHalfDegrees { get; set; }

    /// <summary>Index of this variant's "bolt just hit the player" sound in
    /// the client's soundIndexReverse table. This dedicated bolt slot keeps
    /// its own pitch and volume independent of the ordinary alert siren ping.</summary>
    public const int HitBoltIndex = 99;

    /// <summary>
    /// The field order must match ReadFrom. Red, Green and the two arc angles are the optional
    /// tail, so any new field must be appended after them.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(EnemyId);
        writer.Write(X);
        writer.Write(Y);
        writer.Write(MaxRadius);
        writer.Write(Speed);
        writer.Write(Red);
        writer.Write(Green);
        writer.Write(ArcDirectionDegrees);
        writer.Write(ArcHalfDegrees);
    }

    /// <summary>
    /// When the message ends before a trailing field, that field reads as false or 0. The angle
    /// fields check for a full 4 bytes rather than just one.
    /// </summary>
    public static GoldWaveEvent ReadFrom(System.IO.BinaryReader reader) => new()
    {
        EnemyId = reader.ReadInt32(),
        X = reader.ReadSingle(),
        Y = reader.ReadSingle(),
        MaxRadius = reader.ReadSingle(),
        Speed = reader.ReadSingle(),
        Red = reader.BaseStream.Position < reader.BaseStream.Length && reader.ReadBoolean(),
        Green = reader.BaseStream.Position < reader.BaseStream.Length && reader.ReadBoolean(),
        ArcDirectionDegrees = reader.BaseStream.Position + sizeof(float) <= reader.BaseStream.Length
            ? reader.ReadSingle() : 0f,
        ArcHalfDegrees = reader.BaseStream.Position + sizeof(float) <= reader.BaseStream.Length
            ? reader.ReadSingle() : 0f,
    };
}
