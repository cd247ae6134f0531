namespace AldeNia.Shared.Protocol;

/// <summary>Sent C→S to toggle circle PvP; S→C echoes the new state.</summary>
public class PvpState : IWireMessage
{
    public bool Enabled { get; set; }

    /// <summary>
    /// The message body is a single one-byte bool.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer) => writer.Write(Enabled);

    public static PvpState ReadFrom(System.IO.BinaryReader reader) =>
        new() { Enabled = reader.ReadBoolean() };
}
