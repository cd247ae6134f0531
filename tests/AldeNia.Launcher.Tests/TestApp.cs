using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Headless;
using AldeNia.Launcher;

[assembly: AvaloniaTestApplication(typeof(AldeNia.Launcher.Tests.TestApp))]
// The window and the stand-ins share static state (session, language, paths): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AldeNia.Launcher.Tests;

public static class TestApp
{
    /// <summary>The launcher's own App, on Avalonia's headless platform.</summary>
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    /// <summary>Every user folder of the run points into a fresh temporary home.</summary>
    [ModuleInitializer]
    internal static void IsolateHome()
    {
        string home = Path.Combine(Path.GetTempPath(), "aldenia-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(home);
        Environment.SetEnvironmentVariable("HOME", home);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
        Environment.SetEnvironmentVariable("LANG", "cs_CZ.UTF-8");
    }
}
