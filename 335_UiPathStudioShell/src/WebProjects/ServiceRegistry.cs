/*
 * Registers the web-project services and view models with the service locator so they can be
 * resolved by interface. Register maps each contract to its implementation in one pass, and some
 * implementations are registered under several interfaces at once. Two registrations ask for
 * Transient, and the rest use the locator's default registration. Register has to run before any
 * of these types is resolved.
 */
using UiPath.Studio.App.Desktop.CloudProject;
using UiPath.Studio.App.Project;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.WebProject;
using UiPath.Studio.Shell.Services;
using UiPath.Studio.Shell.Services.Interfaces;
using UiPath.Studio.Shell.WebProjects.Services;
using UiPath.Studio.Shell.WebProjects.ViewModels;
using UiPath.Studio.Workflow.Shared.Project.Services;

namespace UiPath.Studio.Shell.WebProjects
{
    internal static class ServiceRegistry
    {
        internal static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IStudioWebClientService, StudioWebClientService>();
            serviceLocator.RegisterType<IWebProjectUploadService, WebProjectUploadService>();
            serviceLocator.RegisterType<IWebProjectChangesTracker, WebProjectChangesTracker>();
            serviceLocator.RegisterType<IWebProjectAccessService, WebProjectAccessService>();
            serviceLocator.RegisterType<ICopyWebProjectService, CopyWebProjectService>();
            serviceLocator.RegisterType<IWebProjectRefreshService, WebProjectRefreshService>();
            // One WebProjectService registration answers both IWebProjectService and
            // IWebProjectDiscoveryService, and it is marked Transient, unlike the default
            // registrations around it.
            serviceLocator.RegisterType<IWebProjectService, IWebProjectDiscoveryService, WebProjectService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IWebProjectUiService, WebProjectUiService>();
            serviceLocator.RegisterType<IProjectWebCompatibilityValidator, ProjectWebCompatibilityValidator>();
            serviceLocator.RegisterType<ICurrentProjectOperationsService, CurrentProjectOperationsService>();
            // The popup view model is resolved under three service interfaces from a single
            // Transient registration.
            serviceLocator.RegisterType<ISaveToCloudService, IWebProjectInfoService, IWebProjectSapService, WebProjectPopupViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<IProjectDesignSessionStorage, ProjectDesignSessionStorage>();
            // Registered by its concrete type with no interface, so callers resolve
            // SaveProjectCopyViewModel directly.
            serviceLocator.RegisterType<SaveProjectCopyViewModel>();
        }
    }
}
