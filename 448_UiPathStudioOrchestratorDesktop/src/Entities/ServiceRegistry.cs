/*
 * Registers entity services with the service locator. RegisterCore adds nothing. Register maps
 * IEntitiesService and ICloudEntitiesService to EntitiesService as a singleton, and makes
 * EntitiesStoreViewModel transient, so each resolve builds a new store node.
 */
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Entities.Desktop.Common.Services;
using UiPath.Studio.Orchestrator.Entities.Services;
using UiPath.Studio.Orchestrator.Desktop.Cloud.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Entities.ViewModels;

namespace UiPath.Studio.Orchestrator.Desktop.Entities
{
    public static class ServiceRegistry
    {
        public static void RegisterCore(IServiceLocator serviceLocator)
        {
        }

        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IEntitiesService, ICloudEntitiesService, EntitiesService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<EntitiesStoreViewModel>(RegistrationType.Transient);
        }
    }
}
