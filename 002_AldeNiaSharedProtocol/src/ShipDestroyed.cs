namespace AldeNia.Shared.Protocol;

/// <summary>
/// Sent S→C when a ship's hull reaches 0. Clients react by playing a battle-style
/// explosion at the recorded position and extending the entity's interpolation
/// removal delay so the rendered "debris" lingers a little.
/// </summary>
public class ShipDestroyed : IWireMessage
{
    public int EntityId { get; set; }
    public float X { get; set; }
    public float Y { get; set; }

    /// <summary>
    /// Order is id, then X, then Y, and it must match ReadFrom exactly. There is no length check,
    /// so all three fields are required.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(EntityId);
        writer.Write(X);
        writer.Write(Y);
    }

    public static ShipDestroyed ReadFrom(System.IO.BinaryReader reader) => new()
    {
        EntityId = reader.ReadInt32(),
        X = reader.ReadSingle(),
        Y = reader.ReadSingle(),
    };
}
