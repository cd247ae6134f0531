/*
 * Sends one account action from client to server as a kind byte and two length-prefixed strings.
 * ReadFrom must read the fields in the same order that WriteTo writes them, or every later field
 * is misread.
 */
using System.IO;

namespace AldeNia.Shared.Protocol
{
    /// <summary>Cliente → server: ação de conta; o sentido de <c>Arg1</c>/<c>Arg2</c> depende do <c>Kind</c>.</summary>
    public class AccountAction : IWireMessage
    {
        public AccountActionKind Kind { get; set; }
        public string Arg1 { get; set; } = string.Empty;
        public string Arg2 { get; set; } = string.Empty;

        public void WriteTo(BinaryWriter writer)
        {
            writer.Write((byte)Kind);
            writer.Write(Arg1);
            writer.Write(Arg2);
        }

        public static AccountAction ReadFrom(BinaryReader reader)
        {
            return new AccountAction
            {
                Kind = (AccountActionKind)reader.ReadByte(),
                Arg1 = reader.ReadString(),
                Arg2 = reader.ReadString()
            };
        }
    }
}
