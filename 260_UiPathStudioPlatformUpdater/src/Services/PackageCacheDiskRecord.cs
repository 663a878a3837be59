/*
 * JSON shape written to cache.json: a plain list of package entries.
 */
namespace UiPath.Studio.Platform.Updater.Services;

public sealed class PackageCacheDiskRecord
{
    public List<PackageCacheEntry> Entries { get; set; }
}
