/*
 * Bundles the reply to a messaging action: its kind, the conversation list, the pilot the open
 * thread belongs to, that thread's messages, pilot search results, an unread total and a status
 * text. Every section is always written, and each list is preceded by an Int32 count. ReadFrom
 * reuses one count variable while walking the sections in the same order.
 */
using System.Collections.Generic;
using System.IO;

namespace AldeNia.Shared.Protocol;

public class MessagesData : IWireMessage
{
    public MessageActionKind Kind { get; set; }
    public List<ConversationEntry> Conversations { get; set; } = new();
    public FriendEntry ThreadPilot { get; set; } = new();
    public List<MessageEntry> Thread { get; set; } = new();
    public List<FriendEntry> SearchResults { get; set; } = new();
    /// <summary>
    /// Defaults to -1 rather than 0, so an instance whose total was never set sends -1, which is
    /// distinguishable from a real zero count.
    /// </summary>
    public int UnreadTotal { get; set; } = -1;
    public string Message { get; set; } = string.Empty;

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write((byte)Kind);
        writer.Write(Conversations.Count);
        foreach (var entry in Conversations)
        {
            entry.WriteTo(writer);
        }
        // The pilot record is written even when no thread is involved. The default empty
        // FriendEntry fills the slot so the reader's fixed layout stays aligned.
        ThreadPilot.WriteTo(writer);
        writer.Write(Thread.Count);
        foreach (var message in Thread)
        {
            message.WriteTo(writer);
        }
        writer.Write(SearchResults.Count);
        foreach (var entry in SearchResults)
        {
            entry.WriteTo(writer);
        }
        writer.Write(UnreadTotal);
        writer.Write(Message ?? string.Empty);
    }

    public static MessagesData ReadFrom(BinaryReader reader)
    {
        var result = new MessagesData { Kind = (MessageActionKind)reader.ReadByte() };
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            result.Conversations.Add(ConversationEntry.ReadFrom(reader));
        }
        result.ThreadPilot = FriendEntry.ReadFrom(reader);
        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            result.Thread.Add(MessageEntry.ReadFrom(reader));
        }
        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            result.SearchResults.Add(FriendEntry.ReadFrom(reader));
        }
        result.UnreadTotal = reader.ReadInt32();
        result.Message = reader.ReadString();
        return result;
    }
}
