namespace AldeNia.Shared.Dto;

/// <summary>A world-space point: two floats on the wire.</summary>
public class Vector2Dto
{
    public float X { get; set; }
    public float Y { get; set; }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(X);
        writer.Write(Y);
    }

    public static Vector2Dto ReadFrom(BinaryReader reader) => new() { X = reader.ReadSingle(), Y = reader.ReadSingle() };
}
