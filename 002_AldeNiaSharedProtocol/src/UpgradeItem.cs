namespace AldeNia.Shared.Protocol;

/// <summary>Requests one 1-to-1 attempt to upgrade a specific inventory item.
/// Success raises that item by one level. Failure leaves it unchanged (or lets the
/// server's opt-in loss policy choose one inventory copy). This message names one
/// concrete item; the server never chooses by item name.</summary>
public class UpgradeItem : IWireMessage
{
    /// <summary>Authority identity of the live inventory row represented by the
    /// client's selected Item Information row.</summary>
    public long InventoryItemId { get; set; }

    /// <summary>
    /// The request is a single 8-byte id. The item is identified by this id, never by its name.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer) => writer.Write(InventoryItemId);

    public static UpgradeItem ReadFrom(System.IO.BinaryReader reader) => new()
    {
        InventoryItemId = reader.ReadInt64(),
    };
}

/// <summary>S→C result for one attempt against one item. Carries the affected
/// identity and the authoritative level after the roll, so the client can update the
/// matching row/marks even when several stacks share a name.</summary>
public class UpgradeItemResult : IWireMessage
{
    public long InventoryItemId { get; set; }
    public bool Attempted { get; set; }
    public bool Upgraded { get; set; }
    public int Level { get; set; }
    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// The layout is fixed with no optional tail: an 8-byte id, two bools, a 4-byte level and the
    /// message string.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(InventoryItemId);
        writer.Write(Attempted);
        writer.Write(Upgraded);
        writer.Write(Level);
        writer.Write(Message ?? string.Empty);
    }

    public static UpgradeItemResult ReadFrom(System.IO.BinaryReader reader) => new()
    {
        InventoryItemId = reader.ReadInt64(),
        Attempted = reader.ReadBoolean(),
        Upgraded = reader.ReadBoolean(),
        Level = reader.ReadInt32(),
        Message = reader.ReadString(),
    };
}
