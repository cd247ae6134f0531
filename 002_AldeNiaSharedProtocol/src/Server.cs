namespace AldeNia.Shared.Protocol;

// -------------------- Server -> Client --------------------

/// <summary>The client was disconnected for being away from keyboard.</summary>
public class AfkKickedNotice : IWireMessage
{
    public void WriteTo(BinaryWriter writer)
    {
    }

    public static AfkKickedNotice ReadFrom(BinaryReader reader) => new();
}

/// <summary>The client was disconnected because the same account logged in elsewhere.</summary>
public class DuplicateLoginKickedNotice : IWireMessage
{
    public void WriteTo(BinaryWriter writer)
    {
    }

    public static DuplicateLoginKickedNotice ReadFrom(BinaryReader reader) => new();
}

/// <summary>The client was disconnected for server maintenance.</summary>
public class MaintenanceKickedNotice : IWireMessage
{
    public void WriteTo(BinaryWriter writer)
    {
    }

    public static MaintenanceKickedNotice ReadFrom(BinaryReader reader) => new();
}

/// <summary>The client was disconnected for being idle, with the message to show.</summary>
public class IdleKickedNotice : IWireMessage
{
    public string Message { get; set; } = string.Empty;

    public void WriteTo(BinaryWriter writer) => writer.Write(Message);

    public static IdleKickedNotice ReadFrom(BinaryReader reader) => new() { Message = reader.ReadString() };
}

/// <summary>Reply to a ping.</summary>
public class PongResponse : IWireMessage
{
    public void WriteTo(BinaryWriter writer)
    {
    }

    public static PongResponse ReadFrom(BinaryReader reader) => new();
}
