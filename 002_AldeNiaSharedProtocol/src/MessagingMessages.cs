/*
 * Binary layouts for player messaging: an action aimed at another account, plus the
 * conversation-list and single-message rows. Each type writes and reads its fields in one fixed
 * order, and null strings are written as empty. A conversation row embeds a FriendEntry through
 * that type's own WriteTo and ReadFrom, so a change to FriendEntry's layout also changes this row.
 */
using System.IO;

namespace AldeNia.Shared.Protocol
{
    /// <summary>Client → server: ação de mensagens (enviar/abrir/ler/apagar/responder/reportar).</summary>
    public class MessageAction : IWireMessage
    {
        /// <summary>Tamanho máx da mensagem.</summary>
        public const int MaxLength = 300;

        /// <summary>Tamanho máx do relatório anexado.</summary>
        public const int ReportMaxLength = 500;

        /// <summary>Tamanho mínimo do relatório.</summary>
        public const int ReportMinLength = 5;

        /// <summary>
        /// Kind is one byte on the wire and is cast back without checking that it names a defined
        /// action.
        /// </summary>
        public MessageActionKind Kind { get; set; }

        /// <summary>Conta ALVO.</summary>
        public long TargetAccountId { get; set; }

        /// <summary>
        /// WriteTo and ReadFrom do not apply MaxLength, ReportMaxLength or ReportMinLength, so Text
        /// travels at whatever length it has.
        /// </summary>
        public string Text { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            // The layout is one byte of Kind, then TargetAccountId as an Int64, then the
            // length-prefixed Text.
            writer.Write((byte)Kind);
            writer.Write(TargetAccountId);
            writer.Write(Text ?? string.Empty);
        }

        public static MessageAction ReadFrom(BinaryReader reader)
        {
            return new MessageAction
            {
                Kind = (MessageActionKind)reader.ReadByte(),
                TargetAccountId = reader.ReadInt64(),
                Text = reader.ReadString()
            };
        }
    }

    /// <summary>Uma conversa na lista de conversas: peer + prévia + nº de não lidas.</summary>
    public class ConversationEntry
    {
        public FriendEntry Pilot { get; set; } = new FriendEntry();
        public string LastText { get; set; } = string.Empty;
        /// <summary>
        /// LastUnix is carried as a plain Int64; this class does no time conversion.
        /// </summary>
        public long LastUnix { get; set; }
        public bool LastFromMe { get; set; }
        public int Unread { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // Pilot goes first with FriendEntry's layout, so ReadFrom must decode it before
            // LastText.
            Pilot.WriteTo(writer);
            writer.Write(LastText ?? string.Empty);
            writer.Write(LastUnix);
            writer.Write(LastFromMe);
            // Unread is an Int32 and is not checked for negative values on either side.
            writer.Write(Unread);
        }

        public static ConversationEntry ReadFrom(BinaryReader reader)
        {
            return new ConversationEntry
            {
                Pilot = FriendEntry.ReadFrom(reader),
                LastText = reader.ReadString(),
                LastUnix = reader.ReadInt64(),
                LastFromMe = reader.ReadBoolean(),
                Unread = reader.ReadInt32()
            };
        }
    }

    /// <summary>Uma mensagem na tela de leitura.</summary>
    public class MessageEntry
    {
        public long MessageId { get; set; }
        public bool FromMe { get; set; }
        public string Text { get; set; } = string.Empty;
        public long Unix { get; set; }
        public bool Read { get; set; }

        public void WriteTo(BinaryWriter writer)
        {
            // MessageId leads as an Int64, followed by FromMe, Text, Unix and Read. ReadFrom
            // mirrors that order exactly.
            writer.Write(MessageId);
            writer.Write(FromMe);
            writer.Write(Text ?? string.Empty);
            writer.Write(Unix);
            writer.Write(Read);
        }

        public static MessageEntry ReadFrom(BinaryReader reader)
        {
            return new MessageEntry
            {
                MessageId = reader.ReadInt64(),
                FromMe = reader.ReadBoolean(),
                Text = reader.ReadString(),
                Unix = reader.ReadInt64(),
                Read = reader.ReadBoolean()
            };
        }
    }
}
