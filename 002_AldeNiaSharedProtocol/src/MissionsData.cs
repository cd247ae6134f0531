/*
 * Sends the mission log: each mission with its objectives and rewards, a status message with an
 * error flag, the id of the mission that just changed, a priority mission id and map waypoints.
 * MissionObjective, MissionEntry and MissionWaypoint are plain records that MissionsData writes
 * and reads inline, in nested count-first loops. The payload may end after ChangedMissionId or
 * after PriorityMissionId, and ReadFrom then leaves the remaining fields at their empty defaults.
 */
using System.Collections.Generic;
using System.IO;

namespace AldeNia.Shared.Protocol;

/// <summary>
/// One objective line. Type travels as a byte, and Required and Progress as Int32 counters.
/// Progress is sent as given and not clamped to Required.
/// </summary>
public class MissionObjective
{
    public MissionObjectiveType Type { get; set; }
    /// <summary>Which NPC the kill objectives name.</summary>
    public byte NpcKind { get; set; }
    public int Required { get; set; }
    public int Progress { get; set; }
    public string Text { get; set; } = string.Empty;
}

/// <summary>
/// Rewards are sent as Int64 experience and Int32 credits, honor and Alixium. Category and State
/// each take one byte on the wire.
/// </summary>
public class MissionEntry
{
    public string Id { get; set; } = string.Empty;
    public MissionCategory Category { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Story { get; set; } = string.Empty;
    public string MapLabel { get; set; } = string.Empty;
    public MissionState State { get; set; }
    public string RequiresTitle { get; set; } = string.Empty;
    public List<MissionObjective> Objectives { get; set; } = new();
    public long Xp { get; set; }
    public int Credits { get; set; }
    public int Honor { get; set; }
    public int Alixium { get; set; }
}

/// <summary>
/// Marks a mission location on a map as a centre point and radius, and sends both the map id and
/// its display label.
/// </summary>
public class MissionWaypoint
{
    public string MissionId { get; set; } = string.Empty;
    public string MapId { get; set; } = string.Empty;
    public string MapLabel { get; set; } = string.Empty;
    public float X { get; set; }
    public float Y { get; set; }
    public float Radius { get; set; }
}

public class MissionsData : IWireMessage
{
    public List<MissionEntry> Missions { get; set; } = new();
    public string Message { get; set; } = string.Empty;
    public bool MessageIsError { get; set; }
    public string ChangedMissionId { get; set; } = string.Empty;
    public string PriorityMissionId { get; set; } = string.Empty;
    public List<MissionWaypoint> Waypoints { get; set; } = new();

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(Missions.Count);
        foreach (var m in Missions)
        {
            writer.Write(m.Id ?? string.Empty);
            // Category and State are narrowed to a byte, and ReadFrom casts them back without
            // checking that the value is defined.
            writer.Write((byte)m.Category);
            writer.Write(m.Title ?? string.Empty);
            writer.Write(m.Story ?? string.Empty);
            writer.Write(m.MapLabel ?? string.Empty);
            writer.Write((byte)m.State);
            writer.Write(m.RequiresTitle ?? string.Empty);
            // Each mission carries its own Int32 objective count inside its record, so the
            // reader's inner loop finishes before it reads that mission's reward fields.
            writer.Write(m.Objectives.Count);
            foreach (var o in m.Objectives)
            {
                writer.Write((byte)o.Type);
                writer.Write(o.NpcKind);
                writer.Write(o.Required);
                writer.Write(o.Progress);
                writer.Write(o.Text ?? string.Empty);
            }
            writer.Write(m.Xp);
            writer.Write(m.Credits);
            writer.Write(m.Honor);
            writer.Write(m.Alixium);
        }
        writer.Write(Message ?? string.Empty);
        writer.Write(MessageIsError);
        // Everything from here on is written unconditionally. The reader treats PriorityMissionId
        // and the waypoint block as optional trailing sections.
        writer.Write(ChangedMissionId ?? string.Empty);
        writer.Write(PriorityMissionId ?? string.Empty);
        writer.Write(Waypoints.Count);
        foreach (var w in Waypoints)
        {
            writer.Write(w.MissionId ?? string.Empty);
            writer.Write(w.MapId ?? string.Empty);
            writer.Write(w.MapLabel ?? string.Empty);
            writer.Write(w.X);
            writer.Write(w.Y);
            writer.Write(w.Radius);
        }
    }

    public static MissionsData ReadFrom(BinaryReader reader)
    {
        var result = new MissionsData();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            var m = new MissionEntry
            {
                Id = reader.ReadString(),
                Category = (MissionCategory)reader.ReadByte(),
                Title = reader.ReadString(),
                Story = reader.ReadString(),
                MapLabel = reader.ReadString(),
                State = (MissionState)reader.ReadByte(),
                RequiresTitle = reader.ReadString()
            };
            int n = reader.ReadInt32();
            for (int j = 0; j < n; j++)
            {
                m.Objectives.Add(new MissionObjective
                {
                    Type = (MissionObjectiveType)reader.ReadByte(),
                    NpcKind = reader.ReadByte(),
                    Required = reader.ReadInt32(),
                    Progress = reader.ReadInt32(),
                    Text = reader.ReadString()
                });
            }
            m.Xp = reader.ReadInt64();
            m.Credits = reader.ReadInt32();
            m.Honor = reader.ReadInt32();
            m.Alixium = reader.ReadInt32();
            result.Missions.Add(m);
        }
        result.Message = reader.ReadString();
        result.MessageIsError = reader.ReadBoolean();
        result.ChangedMissionId = reader.ReadString();
        // Each tail is read only if bytes remain. A payload that ends right after ChangedMissionId
        // therefore yields an empty PriorityMissionId and no waypoints.
        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            result.PriorityMissionId = reader.ReadString();
        }
        if (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            // Once the remaining-bytes check passes, the count and every waypoint must be present
            // in full, or the reader throws partway through the block.
            int wc = reader.ReadInt32();
            for (int i = 0; i < wc; i++)
            {
                result.Waypoints.Add(new MissionWaypoint
                {
                    MissionId = reader.ReadString(),
                    MapId = reader.ReadString(),
                    MapLabel = reader.ReadString(),
                    X = reader.ReadSingle(),
                    Y = reader.ReadSingle(),
                    Radius = reader.ReadSingle()
                });
            }
        }
        return result;
    }
}
