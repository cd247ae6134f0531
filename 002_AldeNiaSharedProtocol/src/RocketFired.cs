namespace AldeNia.Shared.Protocol;

/// <summary>
/// Sent S→C to tell clients a multi-rocket volley has been spawned. The server
/// owns the rocket lifetime (it keeps deducting ammo and applying damage on
/// expiry), so clients just fly a cosmetic copy that mirrors the same path.
/// </summary>
public class RocketFired : IWireMessage
{
    public int RocketId { get; set; }
    public int ShooterEntityId { get; set; }
    public int TargetEntityId { get; set; }
    public float OriginX { get; set; }
    public float OriginY { get; set; }
    public float DurationSeconds { get; set; }
    public float SwayWorldUnits { get; set; }

    /// <summary>
    /// The layout is a fixed 28 bytes: three ints and four floats. ReadFrom has no optional fields,
    /// so both sides must change together.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(RocketId);
        writer.Write(ShooterEntityId);
        writer.Write(TargetEntityId);
        writer.Write(OriginX);
        writer.Write(OriginY);
        writer.Write(DurationSeconds);
        writer.Write(SwayWorldUnits);
    }

    public static RocketFired ReadFrom(System.IO.BinaryReader reader) => new()
    {
        RocketId = reader.ReadInt32(),
        ShooterEntityId = reader.ReadInt32(),
        TargetEntityId = reader.ReadInt32(),
        OriginX = reader.ReadSingle(),
        OriginY = reader.ReadSingle(),
        DurationSeconds = reader.ReadSingle(),
        SwayWorldUnits = reader.ReadSingle(),
    };
}
