/*
 * Stores what the launcher last installed as JSON: the version, the exe entry, and a size,
 * modification-tick and hash record for each path, all under short JSON keys. Load falls back to
 * an empty state when the file is missing, unreadable or malformed. Save writes a temporary file
 * and then moves it over the real one, so a write that stops partway leaves the previous state
 * file in place.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AldeNia.Launcher;

internal sealed class InstalledFile
{
    [JsonPropertyName("s")] public long Size { get; set; }
    [JsonPropertyName("t")] public long MtimeTicks { get; set; }
    [JsonPropertyName("h")] public string Hash { get; set; } = "";
}

internal sealed class InstallState
{
    [JsonPropertyName("version")] public string? Version { get; set; }
    [JsonPropertyName("exe")] public string? Exe { get; set; }

    [JsonPropertyName("files")] public Dictionary<string, InstalledFile> Files { get; set; } = new();


    public static InstallState Load()
    {
        try
        {
            if (File.Exists(LauncherPaths.StatePath))
                return JsonSerializer.Deserialize<InstallState>(File.ReadAllText(LauncherPaths.StatePath)) ?? new InstallState();
        }
        catch (Exception)
        {
        }
        return new InstallState();
    }

    public void Save()
    {
        Directory.CreateDirectory(LauncherPaths.LauncherDataDir);
        var tmp = LauncherPaths.StatePath + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(this));
        File.Move(tmp, LauncherPaths.StatePath, true);
    }
}
