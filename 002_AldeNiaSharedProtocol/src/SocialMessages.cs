/*
 * Binary layouts for friend-list traffic: an action on another account, a friend-list row, and an
 * update of one friend's presence. Each type writes fixed-width numbers and length-prefixed
 * strings in one order, which its ReadFrom repeats. Null strings are sent as empty. FriendEntry
 * does not implement IWireMessage and travels inside other messages, such as ConversationEntry.
 */
using System.IO;

namespace AldeNia.Shared.Protocol
{
    /// <summary>Client → server: ação social (adicionar/remover/aceitar/recusar amigo).</summary>
    public class FriendAction : IWireMessage
    {
        public FriendActionKind Kind { get; set; }

        /// <summary>Conta ALVO.</summary>
        public long TargetAccountId { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // Kind goes as one byte and TargetAccountId as an Int64, nine bytes in all. The byte
            // is cast back to the enum without a range check.
            writer.Write((byte)Kind);
            writer.Write(TargetAccountId);
        }

        public static FriendAction ReadFrom(BinaryReader reader)
        {
            return new FriendAction { Kind = (FriendActionKind)reader.ReadByte(), TargetAccountId = reader.ReadInt64() };
        }
    }

    /// <summary>Uma linha da lista de amigos: nick + nível + online + onde está.</summary>
    public class FriendEntry
    {
        public long AccountId { get; set; }
        public string Nickname { get; set; } = string.Empty;
        public int Level { get; set; }

        /// <summary>Rank militar (0 = desconhecido).</summary>
        public int Rank { get; set; }

        /// <summary>País (ISO-2).</summary>
        public string Country { get; set; } = string.Empty;

        public bool Online { get; set; }

        /// <summary>Rótulo do mapa onde o amigo está.</summary>
        public string MapLabel { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write(AccountId);
            writer.Write(Nickname ?? string.Empty);
            writer.Write(Level);
            // Rank goes right after Level, both as Int32. A rank of 0 still takes four bytes, so
            // the layout never shrinks.
            writer.Write(Rank);
            // Country is written as sent, with no check on its length or form, and null becomes
            // empty.
            writer.Write(Country ?? string.Empty);
            writer.Write(Online);
            writer.Write(MapLabel ?? string.Empty);
        }

        public static FriendEntry ReadFrom(BinaryReader reader)
        {
            return new FriendEntry
            {
                AccountId = reader.ReadInt64(),
                Nickname = reader.ReadString(),
                Level = reader.ReadInt32(),
                Rank = reader.ReadInt32(),
                Country = reader.ReadString(),
                Online = reader.ReadBoolean(),
                MapLabel = reader.ReadString()
            };
        }
    }

    /// <summary>Server → cliente: atualização de presença de um amigo (online, mapa, nível e rank atuais).</summary>
    public class FriendPresence : IWireMessage
    {
        public long AccountId { get; set; }
        public bool Online { get; set; }
        public string MapLabel { get; set; } = string.Empty;
        public int Level { get; set; }
        public int Rank { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // The fields go in the order AccountId, Online, MapLabel, Level, Rank, which differs
            // from FriendEntry. A presence update can't be decoded with FriendEntry.ReadFrom or
            // the other way round.
            writer.Write(AccountId);
            writer.Write(Online);
            writer.Write(MapLabel ?? string.Empty);
            writer.Write(Level);
            writer.Write(Rank);
        }

        public static FriendPresence ReadFrom(BinaryReader reader)
        {
            // The reads follow the write order above. A change to either side must be made on
            // both.
            return new FriendPresence
            {
                AccountId = reader.ReadInt64(),
                Online = reader.ReadBoolean(),
                MapLabel = reader.ReadString(),
                Level = reader.ReadInt32(),
                Rank = reader.ReadInt32()
            };
        }
    }
}
