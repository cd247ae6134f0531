/*
 * Sends a mission command as a one-byte kind followed by the mission id string. ReadFrom casts the
 * byte back to MissionActionKind without validating it.
 */
using System.IO;

namespace AldeNia.Shared.Protocol;

public class MissionAction : IWireMessage
{
    public MissionActionKind Kind { get; set; }
    public string MissionId { get; set; } = string.Empty;

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write((byte)Kind);
        writer.Write(MissionId ?? string.Empty);
    }

    public static MissionAction ReadFrom(BinaryReader reader) => new()
    {
        Kind = (MissionActionKind)reader.ReadByte(),
        MissionId = reader.ReadString()
    };
}
