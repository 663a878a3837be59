using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.Contracts;
using UiPath.Studio.Orchestrator.Common.Services;
using UiPath.Studio.Orchestrator.Folders.Services;
using UiPath.Studio.Orchestrator.Folders.ViewModels;

namespace UiPath.Studio.Orchestrator
{
    /// <summary>
    /// Registers the server integration: RegisterCore the services, Register the user interface.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class ServiceRegistry
    {
        public static void RegisterCore(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IConnectionSettingsUpdater, ConnectionSettingsUpdater>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IFoldersService, FoldersService>(RegistrationType.Singleton);

            Cloud.ServiceRegistry.RegisterCore(serviceLocator);
            Entities.ServiceRegistry.RegisterCore(serviceLocator);
            RoboticsOps.ServiceRegistry.RegisterCore(serviceLocator);
            TypeCache.ServiceRegistry.RegisterCore(serviceLocator);
        }

        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<ILongRunningOrchestratorActionExecutor, LongRunningOrchestratorActionExecutor>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IFoldersPopupViewModel, FoldersPopupViewModel>(RegistrationType.Singleton);

            Cloud.ServiceRegistry.Register(serviceLocator);
            Entities.ServiceRegistry.Register(serviceLocator);
        }
    }
}
