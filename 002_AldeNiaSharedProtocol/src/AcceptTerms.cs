namespace AldeNia.Shared.Protocol;

/// <summary>Sent C→S after the player agrees to the terms version shown to them.</summary>
public class AcceptTerms : IWireMessage
{
    public string Version { get; set; } = string.Empty;

    /// <summary>
    /// Version must be non-null. It carries the version the player actually saw, read back as a
    /// length-prefixed string.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer) => writer.Write(Version);

    public static AcceptTerms ReadFrom(System.IO.BinaryReader reader) => new()
    {
        Version = reader.ReadString(),
    };
}
