/*
 * Serializes a friend list, incoming requests, outgoing request account ids and a status text as
 * one binary payload. Both FriendEntry lists go through WriteList/ReadList, which write an Int32
 * count and then that many records. The outgoing ids use the same count-first layout but hold raw
 * Int64 values. ReadFrom must walk the sections in the same order WriteTo emits them.
 */
using System.Collections.Generic;
using System.IO;

namespace AldeNia.Shared.Protocol;

public class FriendsState : IWireMessage
{
    public List<FriendEntry> Friends { get; set; } = new();
    public List<FriendEntry> Incoming { get; set; } = new();
    public List<long> Outgoing { get; set; } = new();
    public string Message { get; set; } = string.Empty;

    public void WriteTo(BinaryWriter writer)
    {
        WriteList(writer, Friends);
        WriteList(writer, Incoming);
        writer.Write(Outgoing.Count);
        foreach (long id in Outgoing)
        {
            writer.Write(id);
        }
        writer.Write(Message ?? string.Empty);
    }

    public static FriendsState ReadFrom(BinaryReader reader)
    {
        var result = new FriendsState
        {
            Friends = ReadList(reader),
            Incoming = ReadList(reader)
        };
        // Outgoing ids are added to the empty list the initializer already created, so a count of
        // zero leaves Outgoing empty rather than null.
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            result.Outgoing.Add(reader.ReadInt64());
        }
        result.Message = reader.ReadString();
        return result;
    }

    private static void WriteList(BinaryWriter writer, List<FriendEntry> list)
    {
        writer.Write(list.Count);
        foreach (var entry in list)
        {
            entry.WriteTo(writer);
        }
    }

    private static List<FriendEntry> ReadList(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        var result = new List<FriendEntry>();
        for (int i = 0; i < count; i++)
        {
            result.Add(FriendEntry.ReadFrom(reader));
        }
        return result;
    }
}
