namespace AldeNia.Shared.Protocol;

/// <summary>
/// The upgrade success chance of each level, sent with EquipmentData. Count-prefixed, so the
/// optional pet group after it still lines up.
/// </summary>
public class UpgradeTable
{
    public List<float> Chances { get; set; } = new();

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(Chances.Count);
        foreach (float chance in Chances) writer.Write(chance);
    }

    public static UpgradeTable ReadFrom(BinaryReader reader)
    {
        var table = new UpgradeTable();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++) table.Chances.Add(reader.ReadSingle());
        return table;
    }
}
