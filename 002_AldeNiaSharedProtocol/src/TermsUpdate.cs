namespace AldeNia.Shared.Protocol;

/// <summary>Sent S→C in the auth result when the player must (re)accept the terms.</summary>
public class TermsUpdate : IWireMessage
{
    public string Version { get; set; } = string.Empty;
    public string Summary { get; set; } = string.Empty;

    /// <summary>
    /// Version and Summary must be non-null, because BinaryWriter throws on a null string.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(Version);
        writer.Write(Summary);
    }

    public static TermsUpdate ReadFrom(System.IO.BinaryReader reader) => new()
    {
        Version = reader.ReadString(),
        Summary = reader.ReadString(),
    };
}
