namespace UiPath.TestManagementHub.TestManagement.Abstractions.Settings;

/// <summary>
/// Provider for installation data settings (tenant-level settings)
/// </summary>
public interface IInstallationDataSettingsProvider
{
    /// <summary>
    /// Synchronously gets installation data settings (uses cached value from initialization)
    /// </summary>
    InstallationDataSettings Get();

    /// <summary>
    /// Initializes the settings asynchronously and caches them
    /// Must be called before Get() is used
    /// </summary>
    Task InitializeAsync();
}
