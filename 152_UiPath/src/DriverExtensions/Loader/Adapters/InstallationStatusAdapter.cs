/*
 * Wraps the loaded assembly's installation status as IInstallationStatus, translating extension
 * types in both directions.
 */
namespace UiPath.DriverExtensions.Loader.Adapters
{
    internal class InstallationStatusAdapter : IInstallationStatus {

        private InstallationStatus _adaptee;

        // Constructor
        public InstallationStatusAdapter(InstallationStatus adaptee)
        {
            _adaptee = adaptee;
        }
        
        public IExtensionStatus this[ExtensionType extensionType]
        { 
            // Returns null when the lookup or adaptation throws a missing-member or missing-enum
            // exception, because the guard returns default for reference types.
            get { return ExceptionGuard.Call(() => _adaptee[extensionType.ToDriverExtensions()].Adapt()); }
        }

        public IEnumerable<ExtensionType> ExtensionTypes
        {
            get
            {
                // Each type is converted separately as a nullable, so a failing conversion becomes
                // null and is dropped by the Where while the rest remain. The query is deferred
                // and reruns on every enumeration.
                return _adaptee.ExtensionTypes
                    .Select(extensionType => ExceptionGuard.Call<ExtensionType?>(() => extensionType.Adapt()))
                    .Where(extensionType => extensionType.HasValue)
                    .Select(extensionType => extensionType.Value).AsEnumerable();
            }
        }
        
        public string CleanupExtensionsForProductCommand
        {
            get { return ExceptionGuard.Call(() => _adaptee.CleanupExtensionsForProductCommand); }
        } 
    }
}
