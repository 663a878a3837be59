/*
 * Per-extension status lookup; InstallationStatusAdapter returns null from the indexer when
 * translation fails.
 */
namespace UiPath.DriverExtensions.Loader
{
    public interface IInstallationStatus
    {
        IExtensionStatus this[ExtensionType extensionType] { get; }
        IEnumerable<ExtensionType> ExtensionTypes { get; }
        string CleanupExtensionsForProductCommand { get; }
    }
}
