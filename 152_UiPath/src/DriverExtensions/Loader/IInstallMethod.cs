namespace UiPath.DriverExtensions.Loader
{
    public interface IInstallMethod
    {
        /// <summary>
        /// Gets the install method key (Machine, User, PolicyOffline etc.)
        /// </summary>
        InstallMethodName Name { get; }
        
        /// <summary>
        /// Gets the localized name of the method. Used for display purposes.
        /// </summary>
        string LocalizedName { get; }
        
        /// <summary>
        /// Gets the localized description of the method. Used for display purposes.
        /// </summary>
        string LocalizedDescription { get; }
        
        /// <summary>
        /// Gets the install state of the method.
        /// </summary>
        bool IsInstalled { get; }
        
        /// <summary>
        /// Gets the install command for this method.
        /// </summary>
        string InstallCommand { get;  }
        
        /// <summary>
        /// Gets the install capability for this method.
        /// </summary>
        bool CanInstall { get; }
        
        /// <summary>
        /// Explains why installing with this method is disabled.
        /// </summary>
        string InstallDisabledReason { get; }
        
        /// <summary>
        /// Gets the uninstall command for this method.
        /// </summary>
        string UninstallCommand { get; }
        
        /// <summary>
        /// Gets the uninstall capability for this method.
        /// </summary>
        bool CanUninstall { get; }
        
        /// <summary>
        /// Explains why uninstalling with this method is disabled.
        /// </summary>
        string UninstallDisabledReason { get; }


        /// <summary>
        /// True when this method needs administrator rights.
        /// </summary>
        bool NeedsAdminRights { get; }
    }
}
