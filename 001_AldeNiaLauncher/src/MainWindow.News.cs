/*
 * Loads a JSON news feed over HTTP and shows its first item in the news panel, or a status notice
 * when there is none. LoadNewsAsync stores the item and a status key in shared fields, and
 * ShowNews reads only those fields to switch between the panel and the status text, so it can
 * re-render in the current language without a new fetch.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Transformation;
using Avalonia.Threading;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AldeNia.Launcher;

public partial class MainWindow : Window
{
    private static readonly Dictionary<string, Bitmap> flagCache = new();
    private static readonly TimeSpan LiveRefreshInterval = TimeSpan.FromMinutes(1);
    private static readonly Dictionary<string, Bitmap> bitmapCache = new();
    private static readonly IBrush CounterBrush = Brush.Parse("#EAF3FF");

    /// <summary>
    /// The 15-second timeout makes a stalled request throw, and LoadNewsAsync treats that like any
    /// other failure.
    /// </summary>
    private static readonly HttpClient NewsHttp = new() { Timeout = TimeSpan.FromSeconds(15) };

    /// <summary>One news entry; title and text are keyed by language code.</summary>
    private sealed record NewsItem(
        [property: JsonPropertyName("id")] string Id,
        [property: JsonPropertyName("date")] string Date,
        [property: JsonPropertyName("title")] Dictionary<string, string> Title,
        [property: JsonPropertyName("text")] Dictionary<string, string> Text);

    private sealed record NewsFeed([property: JsonPropertyName("items")] List<NewsItem>? Items);

    /// <summary>Fetches the newest item; a failed refresh keeps an item already shown.</summary>
    private async Task LoadNewsAsync()
    {
        try
        {
            // The tick-based query string makes each request URL distinct, so a cached copy of an
            // older feed is not returned.
            NewsFeed? feed = await NewsHttp.GetFromJsonAsync<NewsFeed>(LauncherPaths.NewsUrl + "?t=" + DateTime.UtcNow.Ticks);
            lastNewsItem = feed?.Items is { Count: > 0 } items ? items[0] : null;
            shownNewsKey = lastNewsItem?.Id ?? nameof(T.NewsEmpty);
        }
        catch (Exception)
        {
            // A previously loaded item stays on screen, and returning here also skips ShowNews, so
            // the display is left unchanged.
            if (lastNewsItem != null)
                return;
            shownNewsKey = nameof(T.NewsFailed);
        }
        ShowNews();
    }

    /// <summary>Renders the loaded item, or the empty or failed notice, in the current language.</summary>
    private void ShowNews()
    {
        NewsItem? item = lastNewsItem;
        NewsItemPanel.IsVisible = item != null;
        NewsStatusText.IsVisible = item == null;
        if (item == null)
        {
            NewsStatusText.Text = (shownNewsKey == nameof(T.NewsFailed) ? T.NewsFailed : T.NewsEmpty).ToString();
            return;
        }
        NewsItemDate.Text = item.Date;
        NewsItemTitle.Text = InLanguage(item.Title);
        NewsItemText.Text = InLanguage(item.Text);
    }

    private static string InLanguage(Dictionary<string, string>? texts) =>
        texts == null ? string.Empty
        : texts.TryGetValue(LauncherLanguage.Current, out string? text) || texts.TryGetValue("en", out text) ? text
        : texts.Values.FirstOrDefault() ?? string.Empty;
}
