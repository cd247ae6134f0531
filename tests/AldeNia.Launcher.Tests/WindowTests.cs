/*
 * Checks the setup screen shown on a start without arguments, and offers Label, which the update
 * tests also use to read button text.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using AldeNia.Launcher;

namespace AldeNia.Launcher.Tests;

public class WindowTests
{
    [AvaloniaFact]
    public void FirstStartOutsideTheInstallFolderShowsSetupInInstallMode()
    {
        var window = new MainWindow([]);
        window.Show();
        Assert.True(window.SetupPanel.IsVisible);
        Assert.False(window.MainPanel.IsVisible);
        Assert.Equal(T.Install.ToString(), Label(window.InstallButton));
        // Install stays disabled until both the licence and privacy boxes are ticked, in either
        // order.
        Assert.False(window.InstallButton.IsEnabled);
        window.AcceptEulaCheck.IsChecked = true;
        Assert.False(window.InstallButton.IsEnabled);
        window.AcceptPrivacyCheck.IsChecked = true;
        Assert.True(window.InstallButton.IsEnabled);
        window.Close();
    }

    /// <summary>The text of a button, which LauncherTextFit wraps in a shrinking Viewbox.</summary>
    internal static string? Label(ContentControl control) =>
        control.Content is Viewbox { Child: TextBlock text } ? text.Text : control.Content?.ToString();
}
