using System.Collections.Generic;

namespace AldeNia.Shared.Protocol;

/// <summary>Sent S→C after an item-sell request. A quote sends the exact credit
/// value for a selection without changing inventory; a completed sale confirms
/// the credit payout and selected Alixium claim.</summary>
public class SellItemsResult : IWireMessage
{
    public bool Quote { get; set; }
    public bool Success { get; set; }
    public long Credits { get; set; }
    public int Alixium { get; set; }
    public string ItemText { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;

    /// <summary>Server-owned stable ids of quoted or planned inventory rows.</summary>
    public List<long> InventoryItemIds { get; set; } = new();

    /// <summary>
    /// ItemText and Message are written as empty when null. The ids follow as an int count and then
    /// 8 bytes each.
    /// </summary>
    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(Quote);
        writer.Write(Success);
        writer.Write(Credits);
        writer.Write(Alixium);
        writer.Write(ItemText ?? string.Empty);
        writer.Write(Message ?? string.Empty);
        writer.Write(InventoryItemIds.Count);
        foreach (var id in InventoryItemIds) writer.Write(id);
    }

    public static SellItemsResult ReadFrom(System.IO.BinaryReader reader)
    {
        var result = new SellItemsResult
        {
            Quote = reader.ReadBoolean(),
            Success = reader.ReadBoolean(),
            Credits = reader.ReadInt64(),
            Alixium = reader.ReadInt32(),
            ItemText = reader.ReadString(),
            Message = reader.ReadString(),
        };
        // The count is not capped. A negative count reads no ids.
        var count = reader.ReadInt32();
        for (var i = 0; i < count; i++) result.InventoryItemIds.Add(reader.ReadInt64());
        return result;
    }
}
