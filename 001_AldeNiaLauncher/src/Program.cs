/*
 * Starts the Avalonia app while holding a named mutex so that only one instance runs. A second
 * start hands its arguments to the running instance over IPC and then exits.
 */
using Avalonia;

namespace AldeNia.Launcher;

internal static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        using var mutex = new Mutex(false, "MiteRia.SingleInstance");
        bool owner;
        try
        {
            owner = mutex.WaitOne(0);

            // A start marked --restarted, or one whose send fails, waits up to 15 seconds for the
            // mutex instead of exiting.
            if (!owner && !args.Contains("--restarted") && LauncherIpc.TrySend(args))
                return;
            owner = owner || mutex.WaitOne(TimeSpan.FromSeconds(15));
        }
        catch (AbandonedMutexException)
        {
            // An abandoned mutex still passes ownership to this thread, so startup continues.
            owner = true;
        }

        if (!owner)
            return;

        try
        {
            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
        }
        finally
        {
            mutex.ReleaseMutex();
        }
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>().UsePlatformDetect().WithInterFont();
}
