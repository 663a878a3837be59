/*
 * Registers the project-reference services with a service locator and creates one of them eagerly
 * once the shell starts. RegisterShellServices binds the tree view model, the UI services, the
 * activity enumerator and the designer monitor dispatcher proxy in the shell domain.
 * RegisterWorkflowServices adds the drag behavior and the designer monitor service in the workflow
 * domain. InitializeInShellDomain then resolves the proxy and initializes the source-control
 * services, so it expects the registrations to have run first.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Services;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels;
using UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences
{
    internal static class ServiceRegistry
    {
        public static void RegisterShellServices(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IProjectActivitiesEnumerator, ProjectActivitiesEnumerator>(RegistrationType.InShellDomain);
            serviceLocator.RegisterType<IProjectReferencesTreeViewModel, ProjectReferencesTreeViewModel>(RegistrationType.InShellDomain);
            serviceLocator.RegisterType<IProjectReferencesUiService, ProjectReferencesUiService>(RegistrationType.InShellDomain);
            serviceLocator.RegisterType<IActivityWithReferenceUiService, ActivityWithReferenceUiService>(RegistrationType.InShellDomain);
            serviceLocator.RegisterType<IObjectReferenceUiService, ObjectReferenceUiService>(RegistrationType.InShellDomain);
            serviceLocator.RegisterType<IWorkflowUiService, WorkflowUiService>(RegistrationType.InShellDomain);
            serviceLocator.RegisterType<IDesignerMonitorDispatcherProxy, DesignerMonitorDispatcherProxy>(RegistrationType.InShellDomain);
        }

        public static void RegisterWorkflowServices(IServiceLocator serviceLocator)
        {
            // Registered as a concrete type with no interface, so consumers resolve it by its own
            // type.
            serviceLocator.RegisterType<ObjectEndDragBehavior>(RegistrationType.InWorkflowDomain);
            serviceLocator.RegisterType<IObjectBrowserDesignerMonitorService, DesignerMonitorService>(
                RegistrationType.InWorkflowDomain);
            // The dispatcher goes into the shell domain, even though the other registrations in
            // this method target the workflow domain.
            serviceLocator.RegisterType<IDesignerMonitorDispatcher, DesignerMonitorDispatcher>(RegistrationType.InShellDomain);
        }

        public static void InitializeInShellDomain(IServiceResolver serviceResolver)
        {
            // The resolved instance is discarded; the call only forces the proxy to be constructed
            // now.
            serviceResolver.ResolveType<IDesignerMonitorDispatcherProxy>();
            UiPath.Studio.ObjectBrowser.SourceControl.ServiceRegistry.InitServices(serviceResolver);
        }
    }
}
