/*
 * Registers the entities service with the service locator in two steps. RegisterCore registers
 * only the service. Register adds the desktop entities registrations and the store view model.
 */
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Entities.Desktop.Common.Services;
using UiPath.Studio.Orchestrator.Entities.Services;
using UiPath.Studio.Orchestrator.Entities.ViewModels;

namespace UiPath.Studio.Orchestrator.Entities
{
    public static class ServiceRegistry
    {
        public static void RegisterCore(IServiceLocator serviceLocator)
        {
            // One EntitiesService type is registered under both IEntitiesService and
            // ICloudEntitiesService with singleton lifetime.
            serviceLocator.RegisterType<IEntitiesService, ICloudEntitiesService, EntitiesService>(RegistrationType.Singleton);
        }

        public static void Register(IServiceLocator serviceLocator)
        {
            // Delegates to the desktop entities registry first. The store view model is transient,
            // so it is a new instance each time it is resolved.
            global::UiPath.Studio.Entities.Desktop.ServiceRegistry.Register(serviceLocator);
            serviceLocator.RegisterType<EntitiesStoreViewModel>(RegistrationType.Transient);
        }
    }
}
