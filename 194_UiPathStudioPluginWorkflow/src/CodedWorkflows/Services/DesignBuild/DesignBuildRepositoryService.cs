/*
 * Process-wide registry of design-build services keyed by a requested type, letting code fetch the
 * active service without dependency injection.
 */
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.DesignBuild;

internal class DesignBuildRepositoryService
{
    private static readonly Dictionary<RuntimeTypeHandle, IDesignBuildService> _registeredServices = new();

    /// <summary>
    /// Returns null when nothing was registered under the requested type.
    /// </summary>
    public static ServiceType GetService<ServiceType>() where ServiceType : class
    {
        var key = typeof(ServiceType).TypeHandle;

        if (_registeredServices.TryGetValue(key, out IDesignBuildService serviceFound))
        {
            return (ServiceType)serviceFound;
        }

        return default;
    }

    /// <summary>
    /// First registration wins; later ones for the same type are ignored.
    /// </summary>
    public static void RegisterService<ServiceType>(IDesignBuildService service)
    {
        var key = typeof(ServiceType).TypeHandle;
        if (_registeredServices.TryGetValue(key, out _))
            return;

        _registeredServices[key] = service;
    }
}
