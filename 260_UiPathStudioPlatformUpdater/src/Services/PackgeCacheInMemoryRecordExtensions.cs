/*
 * Maps between the in-memory record keyed by package id and the list-based disk record. Reading
 * keeps the first entry per id and keys a null id as an empty string; a null input gives null
 * Entries.
 */
namespace UiPath.Studio.Platform.Updater.Services;

public static class PackgeCacheInMemoryRecordExtensions
{
    public static PackageCacheDiskRecord ToDiscRecord(this PackageCacheRecord inMemoryRecord)
    {
        return new PackageCacheDiskRecord { Entries = inMemoryRecord?.Entries?.Values.ToList() };
    }

    public static PackageCacheRecord ToInMemoryRecord(this PackageCacheDiskRecord discRecord)
    {
        return new PackageCacheRecord
        {
            Entries = discRecord?.Entries?.GroupBy(r => r.PackageId).Select(g => g.First()).ToDictionary(r => r.PackageId ?? string.Empty, r => r)
        };
    }
}
