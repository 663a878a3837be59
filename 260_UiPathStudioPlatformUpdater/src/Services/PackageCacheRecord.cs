namespace UiPath.Studio.Platform.Updater.Services;

/// <summary>
/// Entries may be null when nothing was loaded; Update initializes it before adding entries.
/// </summary>
public sealed class PackageCacheRecord
{
    /// <summary>
    /// Key: package id
    /// </summary>
    public Dictionary<string, PackageCacheEntry> Entries { get; set; }
}
