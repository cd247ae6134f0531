/*
 * Reports account status to the launcher: the maintenance access and admin flags first, then a
 * profile block with nickname, rank, level, faction and population counts, an already-playing flag
 * and ban details. WriteTo always writes every field. ReadFrom accepts a payload that stops after
 * the two flags, after the population counts or after the already-playing flag, and finds each
 * stopping point by comparing the stream position with its length.
 */
using System.IO;

namespace AldeNia.Shared.Protocol;

public class LauncherStatusResult : IWireMessage
{
    public bool MayPlayDuringMaintenance { get; set; }
    public bool IsAdmin { get; set; }
    /// <summary>Set when the payload carried the trailing profile section.</summary>
    public bool HasExtras { get; set; }

    public bool HasProfile { get; set; }
    public string Nickname { get; set; } = string.Empty;
    public int Rank { get; set; }
    public int Level { get; set; }
    public string Faction { get; set; } = string.Empty;
    public int RegisteredCount { get; set; }
    public int OnlineCount { get; set; }
    public bool AlreadyPlaying { get; set; }
    public bool Banned { get; set; }
    public string BanReason { get; set; } = string.Empty;

    /// <summary>
    /// HasExtras is not written. ReadFrom derives it only from whether any bytes follow the two
    /// leading flags.
    /// </summary>
    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(MayPlayDuringMaintenance);
        writer.Write(IsAdmin);
        writer.Write(HasProfile);
        writer.Write(Nickname ?? string.Empty);
        writer.Write(Rank);
        writer.Write(Level);
        writer.Write(Faction ?? string.Empty);
        writer.Write(RegisteredCount);
        writer.Write(OnlineCount);
        writer.Write(AlreadyPlaying);
        writer.Write(Banned);
        writer.Write(BanReason ?? string.Empty);
    }

    public static LauncherStatusResult ReadFrom(BinaryReader reader)
    {
        var result = new LauncherStatusResult
        {
            MayPlayDuringMaintenance = reader.ReadBoolean(),
            IsAdmin = reader.ReadBoolean()
        };
        // This check relies on the stream holding exactly one message, for example a MemoryStream
        // over the payload, so any remaining byte means the profile section follows. Inside the
        // section, everything up to OnlineCount is read unconditionally, so a section that is cut
        // off before then throws.
        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            result.HasExtras = true;
            result.HasProfile = reader.ReadBoolean();
            result.Nickname = reader.ReadString();
            result.Rank = reader.ReadInt32();
            result.Level = reader.ReadInt32();
            result.Faction = reader.ReadString();
            result.RegisteredCount = reader.ReadInt32();
            result.OnlineCount = reader.ReadInt32();
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                result.AlreadyPlaying = reader.ReadBoolean();
            }
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                result.Banned = reader.ReadBoolean();
                result.BanReason = reader.ReadString();
            }
        }
        return result;
    }
}
