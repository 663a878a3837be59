/*
 * Presents a status object from the loaded extensions assembly as IExtensionStatus. Every getter
 * reads the wrapped object afresh through ExceptionGuard on each access, so nothing is cached. A
 * missing member yields false, an empty string or an empty list instead of an exception.
 */
namespace UiPath.DriverExtensions.Loader.Adapters
{
    internal class ExtensionStatusAdapter : IExtensionStatus {

        /// <summary>
        /// Set by the constructor and read by every getter; a null value makes each getter throw
        /// NullReferenceException, which the guard lets through.
        /// </summary>
        private ExtensionStatus _adaptee;

        // Constructor
        public ExtensionStatusAdapter(ExtensionStatus adaptee)
        {
            _adaptee = adaptee;
        }
        public bool IsInstalled
        {
            get { return ExceptionGuard.Call(() => _adaptee.IsInstalled); }
        }

        public string InstallCommand
        {
            get { return ExceptionGuard.Call(() => _adaptee.InstallCommand); }
        }

        public string UninstallCommand
        {
            get { return ExceptionGuard.Call(() => _adaptee.UninstallCommand); }
        }

        public bool CanInstallExtension
        {
            get { return ExceptionGuard.Call(() => _adaptee.CanInstallExtension); }
        }

        public bool CanUninstallExtension
        {
            get { return ExceptionGuard.Call(() => _adaptee.CanUninstallExtension); }
        }

        public string InstallDisabledReason
        {
            get { return ExceptionGuard.Call(() => _adaptee.InstallDisabledReason); }
        }

        public string UninstallDisabledReason
        {
            get { return ExceptionGuard.Call(() => _adaptee.UninstallDisabledReason); }
        }

        public bool NeedsAdminRights
        {
            get { return ExceptionGuard.Call(() => _adaptee.NeedsAdminRights); }
        }

        public List<IInstallMethod> InstallMethods
        {
            // Adaptation runs inside the guarded lambda, so one element whose conversion hits a
            // missing enum value or member empties the whole list, not just that entry. A new list
            // is built on every read.
            get { return ExceptionGuard.Call(()=>_adaptee.InstallMethods.Select(installMethod => installMethod.Adapt()).ToList()); }
        }

        public List<IWarning> Warnings
        {
            get { return ExceptionGuard.Call(()=>_adaptee.Warnings.Select(warning => warning.Adapt()).ToList()); }
        }
        public string InstalledVersion
        {
            get { return ExceptionGuard.Call(() => _adaptee.InstalledVersion); }
        }
        public bool CanBeUpgraded
        {
            get { return ExceptionGuard.Call(() => _adaptee.CanInstallExtension); }
        }
        
        public List<string> ProductReferences
        {
            // The list the wrapped object returns is passed on without a copy; only the failure
            // case builds a new empty list.
            get { return ExceptionGuard.Call(() => _adaptee.ProductReferences); }
        }
        
        public string CleanupExtensionsForProductCommand
        {
            get { return ExceptionGuard.Call(() => _adaptee.CleanupExtensionsForProductCommand); }
        } 
    }
}
