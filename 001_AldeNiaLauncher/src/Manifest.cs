/*
 * Records for the signed JSON update descriptions. A game manifest lists each file's path, size,
 * hash and packed size along with the version and exe entry; a launcher manifest gives one build's
 * file, size and SHA-256 value. Attributes map each property to its compact JSON key.
 */
using System.Text.Json.Serialization;

namespace AldeNia.Launcher;

internal sealed record ManifestFile(
    [property: JsonPropertyName("p")] string Path,
    [property: JsonPropertyName("s")] long Size,
    [property: JsonPropertyName("h")] string Hash,
    [property: JsonPropertyName("z")] long PackedSize);

internal sealed record Manifest(
    [property: JsonPropertyName("version")] string Version,
    [property: JsonPropertyName("exe")] string Exe,
    [property: JsonPropertyName("files")] List<ManifestFile> Files);

/// <summary>The signed description of the newest launcher build of one channel.</summary>
internal sealed record LauncherManifest(
    [property: JsonPropertyName("version")] string Version,
    [property: JsonPropertyName("file")] string File,
    [property: JsonPropertyName("size")] long Size,
    [property: JsonPropertyName("sha256")] string Sha256);
