namespace AldeNia.Shared.Protocol;

/// <summary>
/// Sent server→client when a player re-enters the zone of a gate they recently
/// left, alerting them how long until that gate will be usable again.
/// </summary>
public class GateLockedState : IWireMessage
{
    public float SecondsLeft { get; set; }

    /// <summary>
    /// The body is a single 4-byte float.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer) => writer.Write(SecondsLeft);

    public static GateLockedState ReadFrom(System.IO.BinaryReader reader) => new()
    {
        SecondsLeft = reader.ReadSingle(),
    };
}
