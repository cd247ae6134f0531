/*
 * Carries an enemy id and two firing flags as a fixed six-byte layout, an int then two bools, read
 * back in the same order with no optional fields.
 */
namespace AldeNia.Shared.Protocol;

public class LockState : IWireMessage
{
    public int EnemyId { get; set; }
    public bool Firing { get; set; }
    public bool FireEnabled { get; set; }

    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(EnemyId);
        writer.Write(Firing);
        writer.Write(FireEnabled);
    }

    public static LockState ReadFrom(System.IO.BinaryReader reader) => new()
    {
        EnemyId = reader.ReadInt32(),
        Firing = reader.ReadBoolean(),
        FireEnabled = reader.ReadBoolean(),
    };
}
