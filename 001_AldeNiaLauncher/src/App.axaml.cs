/*
 * Boots the Avalonia app: runs LauncherTextFit.Install before loading XAML, then gives a desktop
 * lifetime its main window.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;

namespace AldeNia.Launcher;

public partial class App : Application
{
    public override void Initialize()
    {
        LauncherTextFit.Install();
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Null args become an empty array for MainWindow.
            desktop.MainWindow = new MainWindow(desktop.Args ?? []);
        }

        base.OnFrameworkInitializationCompleted();
    }
}
