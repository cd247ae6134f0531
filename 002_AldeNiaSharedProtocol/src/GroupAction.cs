/*
 * Encodes a group command as a one-byte kind, a nickname string and a target account id.
 */
using System.IO;

namespace AldeNia.Shared.Protocol;

public class GroupAction : IWireMessage
{
    public GroupActionKind Kind { get; set; }
    public string Nickname { get; set; } = string.Empty;
    public long TargetAccountId { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        // Kind travels as a single byte, so enum values above 255 lose their high bits, and
        // ReadFrom casts the byte back without checking it is defined.
        writer.Write((byte)Kind);
        writer.Write(Nickname ?? string.Empty);
        writer.Write(TargetAccountId);
    }

    public static GroupAction ReadFrom(BinaryReader reader) => new()
    {
        Kind = (GroupActionKind)reader.ReadByte(),
        Nickname = reader.ReadString(),
        TargetAccountId = reader.ReadInt64()
    };
}
