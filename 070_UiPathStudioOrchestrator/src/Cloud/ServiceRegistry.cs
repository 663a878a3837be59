/*
 * Registers the cloud and folder UI services with the service locator through two entry points.
 * RegisterCore adds only the cloud-operations service. Register adds the UI service, the view
 * models, the node factory, the resources viewer and the facade. Every registration here uses
 * singleton lifetime, so each interface resolves to one shared instance for as long as the locator
 * lives.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Orchestrator.Cloud.Services;
using UiPath.Studio.Orchestrator.Cloud.ViewModels;
using UiPath.Studio.Orchestrator.Cloud.ViewModels.Interfaces;
using UiPath.Studio.Orchestrator.Cloud.Views;
using UiPath.Studio.Orchestrator.Folders.Services;
using UiPath.Studio.Orchestrator.Folders.ViewModels;

namespace UiPath.Studio.Orchestrator.Cloud
{
    [ExcludeFromCodeCoverage]
    internal static class ServiceRegistry
    {
        /// <summary>
        /// Registers only the non-UI operations service. CloudOptionsPopupButtonViewModel, which
        /// Register adds, takes ICloudOperationsService in its constructor, so this must also be
        /// registered before that view model is resolved.
        /// </summary>
        public static void RegisterCore(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<ICloudOperationsService, CloudOperationsService>(RegistrationType.Singleton);
        }

        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<ICloudResourcesUiService, CloudResourcesUiService>(RegistrationType.Singleton);

            // CloudViewModel is registered as one singleton behind both IFolderSelectorViewModel
            // and ICloudViewModel. The folders popup's select-folder command and the options
            // button's refresh command are therefore served by the same object.
            serviceLocator.RegisterType<IFolderSelectorViewModel, ICloudViewModel, CloudViewModel>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ICloudOptionsPopupButtonViewModel, CloudOptionsPopupButtonViewModel>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IResourcesNodeViewModelFactory, ResourcesNodeViewModelFactory>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IResourcesStatusButtonViewModel, ResourcesStatusButtonViewModel>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IResourcesViewer, ResourcesViewer>(RegistrationType.Singleton);

            serviceLocator.RegisterType<ICloudFacade, CloudFacade>(RegistrationType.Singleton);
        }
    }
}
