/*
 * Sends a snapshot of the player's group: whether they are in one, the member cap, each member's
 * identity, map, health, shield and current target, then a status message with an error flag and a
 * reward bonus percentage. GroupMember has no wire methods of its own. GroupState writes and reads
 * the thirteen member fields inline, so a field added to one loop must go into the other at the
 * same position.
 */
using System.Collections.Generic;
using System.IO;

namespace AldeNia.Shared.Protocol;

/// <summary>
/// Plain record for one member. Hp, MaxHp, Shield and MaxShield are sent as raw singles with no
/// range check or clamping on either side.
/// </summary>
public class GroupMember
{
    public long AccountId { get; set; }
    public int EntityId { get; set; }
    public string Nickname { get; set; } = string.Empty;
    public int Level { get; set; }
    public string MapLabel { get; set; } = string.Empty;
    public bool Online { get; set; }
    public bool IsLeader { get; set; }
    public float Hp { get; set; }
    public float MaxHp { get; set; }
    public float Shield { get; set; }
    public float MaxShield { get; set; }
    public string TargetName { get; set; } = string.Empty;
    public bool TargetIsNpc { get; set; }
}

public class GroupState : IWireMessage
{
    public bool InGroup { get; set; }
    public int MaxMembers { get; set; }
    public List<GroupMember> Members { get; set; } = new();
    public string Message { get; set; } = string.Empty;
    public bool MessageIsError { get; set; }
    public int RewardBonusPercent { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(InGroup);
        writer.Write(MaxMembers);
        // The member count comes before the records, and the reader loops exactly that many times.
        // This count therefore has to match the number of records written after it.
        writer.Write(Members.Count);
        foreach (var m in Members)
        {
            writer.Write(m.AccountId);
            writer.Write(m.EntityId);
            writer.Write(m.Nickname ?? string.Empty);
            writer.Write(m.Level);
            writer.Write(m.MapLabel ?? string.Empty);
            writer.Write(m.Online);
            writer.Write(m.IsLeader);
            writer.Write(m.Hp);
            writer.Write(m.MaxHp);
            writer.Write(m.Shield);
            writer.Write(m.MaxShield);
            writer.Write(m.TargetName ?? string.Empty);
            writer.Write(m.TargetIsNpc);
        }
        writer.Write(Message ?? string.Empty);
        writer.Write(MessageIsError);
        writer.Write(RewardBonusPercent);
    }

    public static GroupState ReadFrom(BinaryReader reader)
    {
        var result = new GroupState
        {
            InGroup = reader.ReadBoolean(),
            MaxMembers = reader.ReadInt32()
        };
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            result.Members.Add(new GroupMember
            {
                AccountId = reader.ReadInt64(),
                EntityId = reader.ReadInt32(),
                Nickname = reader.ReadString(),
                Level = reader.ReadInt32(),
                MapLabel = reader.ReadString(),
                Online = reader.ReadBoolean(),
                IsLeader = reader.ReadBoolean(),
                Hp = reader.ReadSingle(),
                MaxHp = reader.ReadSingle(),
                Shield = reader.ReadSingle(),
                MaxShield = reader.ReadSingle(),
                TargetName = reader.ReadString(),
                TargetIsNpc = reader.ReadBoolean()
            });
        }
        // These trailing fields sit after all member records and are always read, with no
        // remaining-bytes check like the one other messages use. A payload cut short here makes
        // the reader throw EndOfStreamException.
        result.Message = reader.ReadString();
        result.MessageIsError = reader.ReadBoolean();
        result.RewardBonusPercent = reader.ReadInt32();
        return result;
    }
}
