/*
 * Carries a request to join a group: the requester's account id and nickname plus an expiry in
 * seconds as a float. The layout is the same Int64, string, float sequence that GroupInvite uses,
 * but each type reads only its own.
 */
using System.IO;

namespace AldeNia.Shared.Protocol;

public class GroupJoinRequest : IWireMessage
{
    public long RequesterAccountId { get; set; }
    public string RequesterNickname { get; set; } = string.Empty;
    public float ExpiresInSeconds { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(RequesterAccountId);
        writer.Write(RequesterNickname ?? string.Empty);
        writer.Write(ExpiresInSeconds);
    }

    public static GroupJoinRequest ReadFrom(BinaryReader reader) => new()
    {
        RequesterAccountId = reader.ReadInt64(),
        RequesterNickname = reader.ReadString(),
        ExpiresInSeconds = reader.ReadSingle()
    };
}
