/*
 * Collects the file and directory names used for archive entries. The fields are static readonly
 * rather than const, so they can't be used as switch labels or attribute arguments.
 */
namespace UiPath.Solutions.Core.Abstractions;

public static class KnownArchiveFileNames
{
    public static readonly string ResourceJsonFileName = "resources.json";
    public static readonly string MetadataJsonFileName = "solutionMetadata.json";
    public static readonly string InstalledResourceJsonFileName = "installedResources.json";
    /// <summary>
    /// Built from the Configurations folder constant with a trailing slash, which gives
    /// "configurations/".
    /// </summary>
    public static readonly string ConfigurationsDir = $"{KnownArchiveFolders.Configurations}/";
    public static readonly string ConfigurationJsonFileName = "configuration.json";
    public static readonly string LocksJsonFileName = "locks.json";
    public static readonly string PackageInfoJsonFileName = "packageInfo.json";
    public static readonly string SettingsJsonFileName = "settings.json";
    public static readonly string DownloadBundleResourcesDirectoryName = "PackageBundle";
}
