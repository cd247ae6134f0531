// Stands in for the update site's own tooling and server process: builds the served game, publishes
// launcher builds into a site folder and serves that folder over HTTP (the site itself is UpdateSite.cs).
namespace AldeNia.Stubs;

internal static class Program
{
    private const string Usage = """
        UpdateSiteStub [serve] [--site DIR] [--port N] [--version V] [--exe PATH] [--required V]
        UpdateSiteStub build [--site DIR] [--version V] [--exe PATH] [--required V]
        UpdateSiteStub publish-launcher FILE VERSION [CHANNEL] [--site DIR]
        UpdateSiteStub key [--site DIR]
          DIR defaults to ./stub-site, N to 7781, CHANNEL to this system's (e.g. linux-x64).
          The game's files go in DIR/game; --version, --exe and --required are kept in DIR/game.json
          (--required "" removes the requirement). DIR/news.json is served as it is.
        """;

    public static int Main(string[] args)
    {
        if (args.Any(a => a is "-h" or "--help"))
        {
            Console.WriteLine(Usage);
            return 0;
        }
        var words = new List<string>();
        var options = new Dictionary<string, string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (!args[i].StartsWith("--", StringComparison.Ordinal))
                words.Add(args[i]);
            else if (i + 1 < args.Length)
                options[args[i][2..]] = args[++i];
            else
                return Fail($"{args[i]} needs a value.");
        }
        string[] known = ["site", "port", "version", "exe", "required"];
        if (options.Keys.FirstOrDefault(k => !known.Contains(k)) is { } unknown)
            return Fail($"Unknown option --{unknown}.");
        string command = words.Count > 0 ? words[0] : "serve";
        string siteDir = options.GetValueOrDefault("site", "stub-site");

        try
        {
            switch (command)
            {
                case "serve" when words.Count == 1 || words.Count == 0:
                    return Serve(siteDir, options);
                case "build" when words.Count == 1:
                {
                    using var site = new UpdateSite(siteDir) { Log = Console.WriteLine };
                    SaveSettings(site, options);
                    site.BuildGame();
                    Console.WriteLine($"ALDENIA_UPDATE_KEY={site.PublicKey}");
                    return 0;
                }
                case "publish-launcher" when words.Count is 3 or 4:
                {
                    using var site = new UpdateSite(siteDir) { Log = Console.WriteLine };
                    // LauncherSelfUpdater.CheckAsync ignores a version that Version.TryParse refuses.
                    if (!Version.TryParse(words[2], out _))
                        Console.WriteLine($"Warning: the launcher will ignore version \"{words[2]}\", which is not like 1.2.3.");
                    site.PublishLauncher(words[1], words[2], words.Count == 4 ? words[3] : UpdateSite.CurrentChannel);
                    return 0;
                }
                case "key" when words.Count == 1:
                {
                    using var site = new UpdateSite(siteDir);
                    Console.WriteLine(site.PublicKey);
                    return 0;
                }
                default:
                    return Fail("Unknown command or wrong number of arguments.");
            }
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
    }

    private static int Serve(string siteDir, Dictionary<string, string> options)
    {
        if (!int.TryParse(options.GetValueOrDefault("port", "7781"), out int port) || port is < 1 or > 65535)
            return Fail("--port takes a number from 1 to 65535.");
        using var site = new UpdateSite(siteDir, port) { Log = Console.WriteLine };
        SaveSettings(site, options);
        site.Start();
        Console.WriteLine($"Update site serving {site.SiteDir}. Point the launcher at it with:");
        Console.WriteLine($"ALDENIA_UPDATE_URL={site.BaseUrl}");
        Console.WriteLine($"ALDENIA_UPDATE_KEY={site.PublicKey}");
        Console.WriteLine("Ctrl+C stops it.");
        using var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            stop.Set();
        };
        stop.Wait();
        return 0;
    }

    /// <summary>Options given on the command line replace the ones kept in game.json.</summary>
    private static void SaveSettings(UpdateSite site, Dictionary<string, string> options)
    {
        if (!options.Keys.Any(k => k is "version" or "exe" or "required"))
            return;
        GameSettings kept = site.Settings;
        site.Settings = new GameSettings(
            options.GetValueOrDefault("version") ?? kept.Version,
            options.GetValueOrDefault("exe") ?? kept.Exe,
            options.GetValueOrDefault("required") ?? kept.Required);
    }

    private static int Fail(string message)
    {
        Console.Error.WriteLine(message);
        Console.Error.WriteLine(Usage);
        return 2;
    }
}
