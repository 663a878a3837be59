namespace UiPath.DriverExtensions.Loader
{
    public interface IExtensionStatus
    {
        /// <summary>
        /// Checks if the extension is available.
        /// </summary>
        bool IsInstalled { get; }

        /// <summary>
        /// Returns the command to install the extension using when using the current operating system.
        /// </summary>
        string InstallCommand { get; }

        /// <summary>
        /// Returns the command to uninstall the extension using when using the current operating system.
        /// </summary>
        string UninstallCommand { get; }
        
        /// <summary>
        /// Returns whether the extension can be installed.
        /// </summary>
        bool CanInstallExtension { get; }
        
        /// <summary>
        /// Returns whether the extension can be uninstalled.
        /// </summary>
        bool CanUninstallExtension { get; }

        /// <summary>
        /// Explains why installing is disabled; an empty string when it is missing from the
        /// library.
        /// </summary>
        string InstallDisabledReason { get; }
        
        string UninstallDisabledReason { get; }

        bool NeedsAdminRights { get; }

        List<IInstallMethod> InstallMethods { get; }
        
        /// <summary>
        /// Gives warning about nuance regarding the install operation.
        /// </summary>
        List<IWarning> Warnings { get; }
        
        /// <summary>
        /// Gives the version of the installed extension.
        /// </summary>
        string InstalledVersion { get; }
        
        /// <summary>
        /// Wraps can give the same value as CanInstallExtension.
        /// </summary>
        bool CanBeUpgraded { get; }
        
        /// <summary>
        /// Gives the product references of the installed extension.
        /// </summary>
        List<string> ProductReferences { get; }
        
        /// <summary>
        /// Returns the CleanupExtensionForProduct command to uninstall the extension using when using the current operating system.
        /// </summary>
        string CleanupExtensionsForProductCommand { get; }
    }
}
