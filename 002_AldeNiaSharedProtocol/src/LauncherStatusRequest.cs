/*
 * Carries the session token plus a device id and a language from the launcher. WriteTo always
 * emits all three strings. ReadFrom requires only the token and fills each later string with empty
 * when no bytes remain, which needs a seekable stream because it compares Position with Length.
 */
using System.IO;

namespace AldeNia.Shared.Protocol;

public class LauncherStatusRequest : IWireMessage
{
    public string SessionToken { get; set; } = string.Empty;
    /// <summary>Everything below rides on the nullable trailing-token convention:
    /// older clients simply omit it.</summary>
    public string DeviceId { get; set; } = string.Empty;
    public string Language { get; set; } = string.Empty;

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(SessionToken ?? string.Empty);
        writer.Write(DeviceId ?? string.Empty);
        writer.Write(Language ?? string.Empty);
    }

    public static LauncherStatusRequest ReadFrom(BinaryReader reader) => new()
    {
        SessionToken = reader.ReadString(),
        DeviceId = reader.BaseStream.Position < reader.BaseStream.Length ? reader.ReadString() : string.Empty,
        Language = reader.BaseStream.Position < reader.BaseStream.Length ? reader.ReadString() : string.Empty
    };
}
