/*
 * Loader-facing service that the legacy factory obtains by adapting an instance from the loaded
 * assembly. Status and handlers are requested per InstallationScope, each with a synchronous and a
 * Task-returning form.
 */
namespace UiPath.DriverExtensions.Loader
{
    /// <summary>
    /// Reads the setup extensions configurations.
    /// </summary>
    public interface IDriverExtensionsService
    {
        bool IsSilent { get; }
        string Language { get; }
        
        IInstallationStatus GetInstallationStatus(InstallationScope installationScope);
        Task<IInstallationStatus> GetInstallationStatusAsync(InstallationScope installationScope);
        IDriverExtensionsHandler GetExtensionsHandler(InstallationScope installationScope);
        Task<IDriverExtensionsHandler> GetExtensionsHandlerAsync(InstallationScope installationScope);
        /// <summary>
        /// Builds a handler from a status JSON string instead of a scope.
        /// </summary>
        IDriverExtensionsHandler GetExtensionsHandlerFromJson(string statusJson);
    }
}
