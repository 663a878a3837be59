/*
 * Exposes the loaded assembly's install method as IInstallMethod. Each property forwards to the
 * wrapped object through ExceptionGuard on every read. An absent member gives false for flags and
 * an empty string for text instead of throwing.
 */
namespace UiPath.DriverExtensions.Loader.Adapters.Status
{
    internal class InstallMethodAdapter : IInstallMethod {

        /// <summary>
        /// Assigned only in the constructor and read on every property access.
        /// </summary>
        private InstallMethod _adaptee;

        // Constructor
        public InstallMethodAdapter(InstallMethod adaptee)
        {
            _adaptee = adaptee;
        }
        
        public InstallMethodName Name
        {
            // Adapt translates the enum; if that fails, the guard's default(T) makes Name equal
            // InstallMethodName.None, the first member with value zero, not Default.
            get{ return ExceptionGuard.Call(() => _adaptee.Name.Adapt()); }
        }
        public string LocalizedName
        {
            get{ return ExceptionGuard.Call(() => _adaptee.LocalizedName); }
        }
        public string LocalizedDescription
        {
            get{ return ExceptionGuard.Call(() => _adaptee.LocalizedDescription); }
        } 
        public bool IsInstalled
        {
            get{ return ExceptionGuard.Call(() => _adaptee.IsInstalled); }
        }
        public string InstallCommand
        {
            get{ return ExceptionGuard.Call(() => _adaptee.InstallCommand); }
        } 
        public bool CanInstall
        {
            get{ return ExceptionGuard.Call(() => _adaptee.CanInstall); }
        }
        public string InstallDisabledReason
        {
            get{ return ExceptionGuard.Call(() => _adaptee.InstallDisabledReason); }
        } 
        public string UninstallCommand
        {
            get{ return ExceptionGuard.Call(() => _adaptee.UninstallCommand); }
        }
        public bool CanUninstall {
            get{ return ExceptionGuard.Call(() => _adaptee.CanUninstall); }
        }
        public string UninstallDisabledReason
        {
            get{ return ExceptionGuard.Call(() => _adaptee.UninstallDisabledReason); }
        }
        public bool NeedsAdminRights
        {
            get{ return ExceptionGuard.Call(() => _adaptee.NeedsAdminRights); }
        }
    }
}
