/*
 * Defines the two logout-countdown messages: a one-byte action request, and a state reply made of
 * a one-byte state, the seconds remaining and a message text. Actions and states are plain byte
 * constants rather than enums, so ReadFrom passes any byte through unchanged and callers compare
 * it against Start/Cancel or Running/Cancelled/Done.
 */
using System.IO;

namespace AldeNia.Shared.Protocol;

/// <summary>The logout countdown. Client → server carries the player's choice,
/// server → client carries the countdown's state.</summary>
public class LogoutCountdownRequest : IWireMessage
{
    public const byte Start = 0;
    public const byte Cancel = 1;

    /// <summary>
    /// Expected to hold Start or Cancel, but neither WriteTo nor ReadFrom checks the value.
    /// </summary>
    public byte Action { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(Action);
    }

    public static LogoutCountdownRequest ReadFrom(BinaryReader reader) => new()
    {
        Action = reader.ReadByte()
    };
}

public class LogoutCountdownState : IWireMessage
{
    public const byte Running = 0;
    public const byte Cancelled = 1;
    public const byte Done = 2;

    public byte State { get; set; }
    public float SecondsLeft { get; set; }
    public string Message { get; set; } = string.Empty;

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(State);
        writer.Write(SecondsLeft);
        writer.Write(Message ?? string.Empty);
    }

    public static LogoutCountdownState ReadFrom(BinaryReader reader) => new()
    {
        State = reader.ReadByte(),
        SecondsLeft = reader.ReadSingle(),
        Message = reader.ReadString()
    };
}
