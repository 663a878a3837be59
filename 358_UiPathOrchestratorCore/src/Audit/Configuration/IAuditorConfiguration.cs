using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Audit.Configuration
{
    /// <summary>
    /// Central lookup for audit settings, reachable either by component or by entity type.
    /// </summary>
    public interface IAuditorConfiguration
    {
        /// <summary>
        /// Configuration for a specific Component
        /// </summary>
        /// <param name="component">Component we want to retrieve the configuration for</param>
        IAuditorComponentConfigurator GetConfigurationForComponent(AuditComponent component);

        /// <summary>
        /// Configuration for a specific Type
        /// </summary>
        /// <param name="type">Type we want to retrieve the configuration for</param>
        IAuditorTypeConfigurator GetConfigurationForType(System.Type type);

        /// <summary>
        /// Returns false if current context requires an explicit include of the type (e.g. Include Admin user)
        /// </summary>
        bool ShouldIgnoreType(System.Type type, AuditorInfo info);

        /// <summary>
        /// Some component level auditing relies on a provided organization unit or specific content id, but some other times don't.
        /// If for e.g. auditing a resource folder change the id of the folder should be known, but when auditing an admin change to a resource
        /// (in the personal workspace, for e.g.) that's not necessary. For these cases, this method returns false.
        /// </summary>
        /// <param name="component"> Component to check if folder context is necessary</param>
        bool HasFolderContext(AuditComponent component);
        /// <summary>
        /// Takes the type as a name string, unlike ShouldIgnoreType, which takes a Type.
        /// </summary>
        bool ShouldIgnoreFolderContext(string type);
    }
}
