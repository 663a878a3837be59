namespace UiPath.DriverExtensions.Loader;

/// <summary>
/// This interface can be used only on the data / snapshot provided by UiPath.DriverExtensions.Service.
/// Modifying operations wouldn't be saved in that snapshot.
/// </summary>
public interface IDriverExtensionsHandler
{
    /// <summary>
    /// Gets the InstallationStatus on which this instance modifies operations.
    /// </summary>
    IInstallationStatus InstallationStatus {get;}

    /// <summary>
    /// Experimental.
    /// This operation will only change the in-memory data stored in the instance of UiPath.DriverExtensions.Service.
    /// The new default install options won't be saved to disk.
    /// </summary>
    void SetDefaultInstallMethod(ExtensionType extensionType, InstallMethodName methodName);

    /// <summary>
    /// Install the extension by using the default install method.
    /// </summary>
    /// <param name="extensionType">Extenison type to install.</param>
    /// <param name="methodName">If set, it overrides the default method for this call only.</param>
    /// <returns>True, if the extension has been installed successfully.</returns>
    bool InstallExtension(ExtensionType extensionType, InstallMethodName methodName = InstallMethodName.None);

    /// <summary>
    /// Returns true when the extension was uninstalled.
    /// </summary>
    bool UninstallExtension(ExtensionType extensionType);

    /// <summary>
    /// Runs the cleanup of extensions for the product; this call returns no result.
    /// </summary>
    void CleanupExtensionsForProduct();

    /// <summary>
    /// Async form of InstallExtension; None keeps the default method.
    /// </summary>
    Task<bool> InstallExtensionAsync(ExtensionType extensionType, InstallMethodName methodName = InstallMethodName.None);

    Task<bool> UninstallExtensionAsync(ExtensionType extensionType);
    
    Task CleanupExtensionsForProductAsync();
}
