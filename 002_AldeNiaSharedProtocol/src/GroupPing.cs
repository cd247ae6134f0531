/*
 * Carries a group ping naming the pinging pilot and the target by account id, nickname and in-map
 * entity id, plus a duration in seconds.
 */
using System.IO;

namespace AldeNia.Shared.Protocol;

public class GroupPing : IWireMessage
{
    public string PingerNickname { get; set; } = string.Empty;
    public long TargetAccountId { get; set; }
    public string TargetNickname { get; set; } = string.Empty;
    public int TargetEntityId { get; set; }
    public float Seconds { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        // Fields go out as string, Int64, string, Int32, float, and ReadFrom mirrors that order.
        // Both nicknames fall back to empty because Write(string) needs a value.
        writer.Write(PingerNickname ?? string.Empty);
        writer.Write(TargetAccountId);
        writer.Write(TargetNickname ?? string.Empty);
        writer.Write(TargetEntityId);
        writer.Write(Seconds);
    }

    public static GroupPing ReadFrom(BinaryReader reader) => new()
    {
        PingerNickname = reader.ReadString(),
        TargetAccountId = reader.ReadInt64(),
        TargetNickname = reader.ReadString(),
        TargetEntityId = reader.ReadInt32(),
        Seconds = reader.ReadSingle()
    };
}
