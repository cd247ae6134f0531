/*
 * Draws one bold text string centered on the bounds of its actual glyph outlines rather than on
 * font line metrics, so the visible ink sits in the middle of the control. Text, font size and
 * brush are styled properties, and changing any of them triggers a re-render.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using System.Globalization;

namespace AldeNia.Launcher;

public sealed class CenteredGlyphText : Control
{
    public static readonly StyledProperty<string?> TextProperty =
        AvaloniaProperty.Register<CenteredGlyphText, string?>(nameof(Text));
    public static readonly StyledProperty<double> FontSizeProperty =
        AvaloniaProperty.Register<CenteredGlyphText, double>(nameof(FontSize), 12.5);
    public static readonly StyledProperty<IBrush?> ForegroundProperty =
        AvaloniaProperty.Register<CenteredGlyphText, IBrush?>(nameof(Foreground), Brushes.White);

    static CenteredGlyphText()
    {
        // Without this registration, changing Text, FontSize or Foreground would not redraw the
        // control.
        AffectsRender<CenteredGlyphText>(TextProperty, FontSizeProperty, ForegroundProperty);
    }

    public string? Text { get => GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public double FontSize { get => GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public IBrush? Foreground { get => GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }

    public override void Render(DrawingContext context)
    {
        // Null or empty text draws nothing.
        if (string.IsNullOrEmpty(Text))
        {
            return;
        }

        var formatted = new FormattedText(
            Text,
            CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight,
            new Typeface(FontFamily.Default, FontStyle.Normal, FontWeight.Bold),
            FontSize,
            Foreground);

        if (formatted.BuildGeometry(default) is not { } geometry)
        {
            return;
        }

        var bounds = geometry.Bounds;
        // Example: a 40x20 control whose glyph bounds are centered at (9,-6) gets offset (11,16),
        // which moves the glyph center to (20,10).
        var offset = new Point(
            Bounds.Width / 2 - bounds.Center.X,
            Bounds.Height / 2 - bounds.Center.Y);

        using (context.PushTransform(Matrix.CreateTranslation(offset.X, offset.Y)))
        {
            // No pen is given, so only the outline fill is drawn.
            context.DrawGeometry(Foreground, null, geometry);
        }
    }
}
