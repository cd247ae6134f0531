/*
 * Carries a group invitation made of the inviter's account id and nickname, then the seconds left
 * before it expires as a single-precision float. The reader and writer use the same three-field
 * order.
 */
using System.IO;

namespace AldeNia.Shared.Protocol;

public class GroupInvite : IWireMessage
{
    public long InviterAccountId { get; set; }
    public string InviterNickname { get; set; } = string.Empty;
    public float ExpiresInSeconds { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(InviterAccountId);
        writer.Write(InviterNickname ?? string.Empty);
        writer.Write(ExpiresInSeconds);
    }

    public static GroupInvite ReadFrom(BinaryReader reader) => new()
    {
        InviterAccountId = reader.ReadInt64(),
        InviterNickname = reader.ReadString(),
        ExpiresInSeconds = reader.ReadSingle()
    };
}
