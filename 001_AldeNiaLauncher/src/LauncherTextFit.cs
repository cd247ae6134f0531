/*
 * Registers class-wide handlers so any Button or CheckBox given plain string content has it
 * replaced: button text sits in a Viewbox that only shrinks it to fit, checkbox text wraps. The
 * flag makes repeated Install calls harmless.
 */
namespace AldeNia.Launcher;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

internal static class LauncherTextFit
{
    private static bool installed;

    public static void Install()
    {
        if (installed)
            return;
        installed = true;

        Button.ContentProperty.Changed.AddClassHandler<Button>((button, e) =>
        {
            if (e.NewValue is string text)
            {
                // Assigning Content raises the handler again, but the new value is not a string,
                // so it does not loop.
                button.Content = new Viewbox
                {
                    StretchDirection = StretchDirection.DownOnly,
                    Stretch = Stretch.Uniform,
                    Child = new TextBlock { Text = text }
                };
            }
        });
        CheckBox.ContentProperty.Changed.AddClassHandler<CheckBox>((box, e) =>
        {
            if (e.NewValue is string text)
                box.Content = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap };
        });
    }
}
