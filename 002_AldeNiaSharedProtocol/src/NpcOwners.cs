using System.Collections.Generic;
using System.IO;

namespace AldeNia.Shared.Protocol;

/// <summary>Parallel lists of in-map entity ids: each enemy id paired with
/// the entity id of its owner.</summary>
public class NpcOwners : IWireMessage
{
    /// <summary>
    /// A precondition for writing: OwnerEntityIds must have at least as many entries as EnemyIds,
    /// because it is indexed by the same i.
    /// </summary>
    public List<int> EnemyIds { get; set; } = [];
    public List<int> OwnerEntityIds { get; set; } = [];

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(EnemyIds.Count);
        // Each pair is interleaved as enemy id then owner id, 8 bytes per pair after the 4-byte
        // count.
        for (int i = 0; i < EnemyIds.Count; i++)
        {
            writer.Write(EnemyIds[i]);
            writer.Write(OwnerEntityIds[i]);
        }
    }

    public static NpcOwners ReadFrom(BinaryReader reader)
    {
        var result = new NpcOwners();
        int n = reader.ReadInt32();
        for (int i = 0; i < n; i++)
        {
            result.EnemyIds.Add(reader.ReadInt32());
            result.OwnerEntityIds.Add(reader.ReadInt32());
        }
        return result;
    }
}
