/*
 * Carries one direct message along with the other party's account id and nickname and an unread
 * total. The fields go out as Int64, string, the nested MessageEntry record and Int32, and
 * ReadFrom must consume them in exactly that order.
 */
using System.IO;

namespace AldeNia.Shared.Protocol;

public class DirectMessageEvent : IWireMessage
{
    public long OtherAccountId { get; set; }
    public string OtherNickname { get; set; } = string.Empty;
    public MessageEntry Message { get; set; } = new();
    public int UnreadTotal { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(OtherAccountId);
        writer.Write(OtherNickname ?? string.Empty);
        Message.WriteTo(writer);
        writer.Write(UnreadTotal);
    }

    public static DirectMessageEvent ReadFrom(BinaryReader reader) => new()
    {
        OtherAccountId = reader.ReadInt64(),
        OtherNickname = reader.ReadString(),
        Message = MessageEntry.ReadFrom(reader),
        UnreadTotal = reader.ReadInt32()
    };
}
