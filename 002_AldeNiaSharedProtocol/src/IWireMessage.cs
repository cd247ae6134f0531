namespace AldeNia.Shared.Protocol;

/// <summary>
/// A message that travels inside a PacketFramer frame. Each one also has a static ReadFrom(BinaryReader)
/// returning its own type, which an interface cannot require here.
/// </summary>
public interface IWireMessage
{
    void WriteTo(BinaryWriter writer);
}
