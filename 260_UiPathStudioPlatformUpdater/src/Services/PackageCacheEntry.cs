/*
 * One cached package: its id, version string and file paths, stored as JSON.
 */
namespace UiPath.Studio.Platform.Updater.Services;

public sealed class PackageCacheEntry(string packageId)
{
    public List<string> Files { get; set; }
    public string PackageId { get; } = packageId;
    public string Version { get; set; }
}
