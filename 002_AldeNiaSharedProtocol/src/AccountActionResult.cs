namespace AldeNia.Shared.Protocol;

/// <summary>Sent S→C after a destructive Pilot Profile action
/// (nickname/pet-name/faction change). Success on the by-id path also comes
/// with a follow-up <see cref="AccountInfo"/> carrying refreshed cooldowns.</summary>
public class AccountActionResult : IWireMessage
{
    public AccountActionKind Kind { get; set; }
    public bool Success { get; set; }
    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// Kind is narrowed to a byte, so enum values above 255 would wrap around. Message must be
    /// non-null.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write((byte)Kind);
        writer.Write(Success);
        writer.Write(Message);
    }

    public static AccountActionResult ReadFrom(System.IO.BinaryReader reader) => new()
    {
        Kind = (AccountActionKind)reader.ReadByte(),
        Success = reader.ReadBoolean(),
        Message = reader.ReadString(),
    };
}
