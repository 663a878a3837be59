/*
 * Registers the selection wizard's services with the service locator: one object selection service
 * instance is shared, while the captured-objects view model and the tree model are created fresh
 * on each resolve.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.SelectionWizard.Services;
using UiPath.Studio.ObjectBrowser.SelectionWizard.ViewModels;

namespace UiPath.Studio.ObjectBrowser.SelectionWizard
{
    internal static class ServiceRegistry
    {
        public static void RegisterWorkflowServices(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IObjectSelectionService, ObjectSelectionService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ICapturedObjectsViewModel, CapturedObjectsViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<CapturedObjectsTreeModel>(RegistrationType.Transient);
        }
    }
}
