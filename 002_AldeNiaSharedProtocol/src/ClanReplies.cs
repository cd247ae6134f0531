/*
 * Three clan reply messages are turned into bytes and back, each by an instance WriteTo and a
 * static ReadFrom that must handle the same fields in the same order. Lists go through
 * ClanWire.WriteList and ClanWire.ReadList, with the per-item writer or reader passed in as a
 * delegate. Nested summaries use ClanSummary's own WriteTo and ReadFrom, so any change to that
 * layout changes these messages too.
 */
using System.Collections.Generic;
using System.IO;

namespace AldeNia.Shared.Protocol
{
    /// <summary>Server → cliente: lista de clãs (curada).</summary>
    public class ClanSearchResult : IWireMessage
    {
        public string Query { get; set; } = string.Empty;
        public List<ClanSummary> Clans { get; set; } = new List<ClanSummary>();

        public void WriteTo(BinaryWriter writer)
        {
            // A null Query is written as an empty string, so ReadFrom always gets a string back.
            writer.Write(Query ?? string.Empty);
            ClanWire.WriteList(writer, Clans, (x, w) => x.WriteTo(w));
        }

        public static ClanSearchResult ReadFrom(BinaryReader reader)
        {
            // The initializer runs its reads in written order, so Query comes off the stream
            // before the list, matching WriteTo.
            return new ClanSearchResult
            {
                Query = reader.ReadString(),
                Clans = ClanWire.ReadList(reader, ClanSummary.ReadFrom)
            };
        }
    }

    /// <summary>Server → cliente: detalhe de um clã (membros, relações, se há candidatura do player).</summary>
    public class ClanDetails : IWireMessage
    {
        public ClanSummary Clan { get; set; } = new ClanSummary();
        public List<ClanMemberEntry> Members { get; set; } = new List<ClanMemberEntry>();
        public List<ClanRelationEntry> Relations { get; set; } = new List<ClanRelationEntry>();
        public bool HasApplied { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // The summary goes first with ClanSummary's layout. The two lists and the HasApplied
            // flag follow it.
            Clan.WriteTo(writer);
            ClanWire.WriteList(writer, Members, (x, w) => x.WriteTo(w));
            ClanWire.WriteList(writer, Relations, (x, w) => x.WriteTo(w));
            writer.Write(HasApplied);
            // Last-seen data is written after HasApplied, at the very end. ReadFrom reads it at
            // the same point, so moving this call would shift every field after it.
            ClanWire.WriteLastSeen(writer, Members);
        }

        public static ClanDetails ReadFrom(BinaryReader reader)
        {
            var d = new ClanDetails
            {
                Clan = ClanSummary.ReadFrom(reader),
                Members = ClanWire.ReadList(reader, ClanMemberEntry.ReadFrom),
                Relations = ClanWire.ReadList(reader, ClanRelationEntry.ReadFrom),
                HasApplied = reader.ReadBoolean()
            };
            // This runs after the initializer, so d.Members is already filled when it is passed to
            // ReadLastSeen.
            ClanWire.ReadLastSeen(reader, d.Members);
            return d;
        }
    }

    /// <summary>Server → cliente: resposta de uma ação de clã.</summary>
    public class ClanActionResult : IWireMessage
    {
        public ClanActionKind Kind { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            // Kind is written as one byte, so its enum values must fit in 0..255. ReadFrom casts
            // the byte back without checking that it names a defined value.
            writer.Write((byte)Kind);
            writer.Write(Success);
            writer.Write(Message ?? string.Empty);
        }

        public static ClanActionResult ReadFrom(BinaryReader reader)
        {
            return new ClanActionResult
            {
                Kind = (ClanActionKind)reader.ReadByte(),
                Success = reader.ReadBoolean(),
                Message = reader.ReadString()
            };
        }
    }
}
