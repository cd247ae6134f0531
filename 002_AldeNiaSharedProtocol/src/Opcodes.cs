namespace AldeNia.Shared.Protocol;

/// <summary>
/// Frame opcodes of the launcher's connection to the game server, the same on both sides.
/// </summary>
public static class Opcodes
{
    public const byte ServerHello = 1;
    public const byte LauncherStatusRequest = 2;
    public const byte LauncherStatusResult = 3;
    public const byte LauncherAuthRequest = 4;
    public const byte LauncherAuthResult = 5;
}
