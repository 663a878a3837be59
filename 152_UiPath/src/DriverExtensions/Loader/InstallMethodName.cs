namespace UiPath.DriverExtensions.Loader
{
    /// <summary>
    /// The possible install methods supported to install extensions on a machine.
    /// </summary>
    public enum InstallMethodName
    {
        /// <summary>
        /// Used internally, should not be set manually by user.
        /// </summary>
        None,
        
        /// <summary>
        /// Not really an installation method, lets the tool use the best option available.
        /// </summary>
        Default,
        
        /// <summary>
        /// Use group policy settings (Chrome).
        /// </summary>
        PolicyOffline,
        
        /// <summary>
        /// Use group policy settings (Chrome).
        /// </summary>
        PolicyOnline,
        
        /// <summary>
        /// Manually install the extension on a machine (Chrome, Firefox).
        /// </summary>
        ManualPerMachine,
        
        /// <summary>
        /// Manually install the extension per user (Chrome, Firefox). 
        /// </summary>
        ManualPerUser,
        
        /// <summary>
        /// Installs native messaging host without extensions (Chrome, Firefox).
        /// </summary>
        NativeHostOnly,
        
        /// <summary>
        /// Installs native messaging host for all users (Chrome, Firefox).
        /// </summary>
        Machine,
        
        /// <summary>
        /// Installs native messaging host for current user (Chrome, Firefox).
        /// </summary>
        User,

        /// <summary>
        /// Installed from an MSIX package, or with Office (the extension of an Office program).
        /// </summary>
        MsixPackage,
        Office
    }
}
