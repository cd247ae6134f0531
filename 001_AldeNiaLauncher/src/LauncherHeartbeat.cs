namespace AldeNia.Launcher;

/// <summary>
/// Battement du lanceur : toutes les 2 s, écrit son PID et un compteur croissant dans le fichier
/// de battement, tant que le dossier de données du lanceur existe.
/// </summary>
internal static class LauncherHeartbeat
{
    public const string EnvVar = "ALDENIA_LAUNCHER_HEARTBEAT";
    private static Timer? timer;
    private static long beat;

    public static void Start()
    {
        // ??= ensures repeated calls keep one timer. It first ticks immediately, then every 2 s.
        timer ??= new Timer(_ => Write(), null, TimeSpan.Zero, TimeSpan.FromSeconds(2));
    }

    private static void Write()
    {
        try
        {
            if (Directory.Exists(LauncherPaths.LauncherDataDir))
                File.WriteAllText(LauncherPaths.HeartbeatPath, $"{Environment.ProcessId}:{Interlocked.Increment(ref beat)}");
        }
        catch { }
    }
}
