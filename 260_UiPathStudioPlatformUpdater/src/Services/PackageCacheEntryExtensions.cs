/*
 * Converts a cached entry into PlatformPackageInfo and copies its file paths when present; returns
 * null when the stored version string is missing or is not a valid NuGet version.
 */
using NuGet.Versioning;
using UiPath.Studio.Platform.Contracts.Updater.Models;

namespace UiPath.Studio.Platform.Updater.Services;

public static class PackageCacheEntryExtensions
{
    public static PlatformPackageInfo ToPackageInfo(this PackageCacheEntry entry)
    {
        if (NuGetVersion.TryParse(entry.Version, out var version))
        {
            var result = new PlatformPackageInfo(version, entry.PackageId);
            if (entry.Files != null)
            {
                result.Files.AddRange(entry.Files);
            }
            return result;
        }

        return null;
    }
}
