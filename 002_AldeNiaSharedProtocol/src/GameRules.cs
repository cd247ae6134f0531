/*
 * Sends the experience-curve parameters as an Int64 first-level amount followed by a double growth
 * factor, and reads them back in the same order.
 */
using System.IO;

namespace AldeNia.Shared.Protocol;

public class GameRules : IWireMessage
{
    public long XpFirstLevel { get; set; }
    public double XpGrowth { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(XpFirstLevel);
        writer.Write(XpGrowth);
    }

    public static GameRules ReadFrom(BinaryReader reader) => new()
    {
        XpFirstLevel = reader.ReadInt64(),
        XpGrowth = reader.ReadDouble()
    };
}
