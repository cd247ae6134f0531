using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Transformation;
using Avalonia.Threading;
using AldeNia.Shared.I18n;
using AldeNia.Shared.Launching;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;

namespace AldeNia.Launcher;

public partial class MainWindow : Window
{
    /// <summary>
    /// Static, so one cache is shared by every window instance; entries are never removed, so it
    /// grows with each distinct key.
    /// </summary>
    private static readonly Dictionary<string, Bitmap> flagCache = new();
    /// <summary>
    /// Live counters are refreshed once a minute.
    /// </summary>
    private static readonly TimeSpan LiveRefreshInterval = TimeSpan.FromMinutes(1);
    private static readonly Dictionary<string, Bitmap> bitmapCache = new();
    private static readonly IBrush CounterBrush = Brush.Parse("#EAF3FF");
}
