/*
 * Sets up the object library in the project explorer in two steps. Register must run first, so
 * that the types exist when Initialize resolves the explorer and action services and registers
 * them with the project service. The view model, the item and the item factory are registered as
 * Normal rather than Single.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ProjectExplorer
{
    public static class ServiceRegistry
    {
        internal static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<ObjectProjectItemViewModel>(RegistrationType.Normal);
            serviceLocator.RegisterType<ObjectProjectItem>(RegistrationType.Normal);

            serviceLocator.RegisterType<IObjectProjectItemUiService, ObjectProjectItemUiService>(RegistrationType.Single);
            serviceLocator.RegisterType<IObjectsExplorerService, ObjectsExplorerService>(RegistrationType.Single);
            serviceLocator.RegisterType<IObjectsItemFactory, ObjectsItemFactory>(RegistrationType.Normal);
        }

        internal static void Initialize(IServiceResolver serviceResolver)
        {
            // These resolves return the Single instances registered in Register.
            var objectsExplorerService = serviceResolver.ResolveType<IObjectsExplorerService>();
            var objectProjectItemUiService = serviceResolver.ResolveType<IObjectProjectItemUiService>();
            var projectService = serviceResolver.ResolveType<IProjectService>();
            projectService.RegisterService<IProjectExplorerService>(objectsExplorerService);
            projectService.RegisterService<IActionUiService<IProjectItem>>(objectProjectItemUiService);
        }
    }
}
