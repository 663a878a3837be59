using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.SourceControl.Services;
using UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree;

namespace UiPath.Studio.ObjectBrowser.SourceControl
{
    /// <summary>
    ///     Offers the services registration content needed for initializing the SourceControl specific services.
    /// </summary>
    public static class ServiceRegistry
    {
        /// <summary>
        ///     First method invoked during the application custom service initializing.
        /// </summary>
        /// <param name="serviceLocator">The app service locator used to register necessary services.</param>
        public static void Register(IServiceLocator serviceLocator)
        {
            // Every registration is transient, so each resolve creates a new instance and these
            // services hold no shared state between resolves.
            serviceLocator.RegisterType<IFolderOrganizer, FolderOrganizer>(RegistrationType.Transient);

            serviceLocator.RegisterType<IObjectBrowserChangeGroupService, ObjectBrowserChangeGroupService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IAccessArgsFactory, AccessArgsFactory>(RegistrationType.Transient);
            serviceLocator.RegisterType<IObjectBrowserSourceControlUiService, SourceControlUiService>(RegistrationType.Transient);
        }

        /// <summary>
        ///     Second method invoked during the application custom service initializing.
        /// </summary>
        /// <param name="serviceResolver">The app service resolver.</param>
        public static void InitServices(IServiceResolver serviceResolver)
        {
            // Without a source control repository, source control is not available, so nothing is
            // hooked up. Register must have run first, or the resolves below fail.
            var repo = serviceResolver.ResolveType<ISourceControlServiceRepository>();
            if (repo == null)
                return;

            var groupHandler = serviceResolver.ResolveType<IObjectBrowserChangeGroupService>();
            repo.RegisterChangeGroupService(groupHandler);
        }
    }
}
