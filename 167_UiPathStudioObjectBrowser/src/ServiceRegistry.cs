/*
 * Registers and starts the object browser's services in the shell and workflow domains, all gated
 * by a profile flag. RegisterInShellDomain fills the locator with shell services, view models and
 * several sub-registries. InitializeInShellDomain then resolves and initializes types registered
 * there, so it expects registration to have run first with the same profile.
 * RegisterInWorkflowDomain registers workflow-side services, and the workflow service itself is
 * built by reflection from an assembly loaded on demand. With the flag off, the shell methods
 * return at once and the workflow domain receives only a LibraryServiceApi built with null.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using UiPath.Studio.Activities.Api.ObjectLibrary;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.ObjectBrowser.ActivitiesApi;
using UiPath.Studio.ObjectBrowser.Governance;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Platform;
using UiPath.Studio.ObjectBrowser.Platform.Interfaces;
using UiPath.Studio.ObjectBrowser.ProjectExplorer;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.SelectionWizard.Services;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.Services.FindReferences;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.Services.MultiUiServices;
using UiPath.Studio.ObjectBrowser.Services.UiServices;
using UiPath.Studio.ObjectBrowser.SourceControl;
using UiPath.Studio.ObjectBrowser.Validation;
using UiPath.Studio.ObjectBrowser.ViewModels;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;
using UiPath.Studio.Plugin.Workflow.Settings.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.ObjectBrowser
{
    public static class ServiceRegistry
    {
        /// <summary>
        /// Profile flag name read by IsFeatureEnabled, which all three Register and Initialize
        /// entry points check first.
        /// </summary>
        internal const string FlagName = "EnableObjectBrowser";
        /// <summary>
        /// Simple assembly name, used both to find an already loaded copy by prefix and to build
        /// the file name "UiPath.Studio.ObjectBrowser.Workflow.dll".
        /// </summary>
        internal const string WorkflowAssemblyName = "UiPath.Studio.ObjectBrowser.Workflow";
        /// <summary>
        /// Concatenates to the full type name
        /// "UiPath.Studio.ObjectBrowser.Workflow.Services.ObjectBrowserWorkflowService", which is
        /// looked up inside the workflow assembly.
        /// </summary>
        internal const string WorkflowServiceClassName = WorkflowAssemblyName + ".Services.ObjectBrowserWorkflowService";

        public static bool IsFeatureEnabled(IProfile profile)
        {
            // A missing profile counts as disabled instead of throwing, so every entry point
            // becomes a no-op when no profile is available.
            if (profile == null)
            {
                return false;
            }
            return profile.GetFlag(FlagName);
        }

        /// <summary>
        /// Registrations made with RegistrationType.Instance differ from those made without an
        /// argument, such as the per-node and edit view models; what each means is decided by the
        /// locator.
        /// </summary>
        public static void RegisterInShellDomain(IServiceLocator serviceLocator, IProfile currentProfile)
        {
            if (!IsFeatureEnabled(currentProfile))
            {
                return;
            }

            serviceLocator.RegisterType<ObjectBrowserToolWindow>(RegistrationType.Instance);

            // Registers a delegate that builds an AddDialogObjectTreeModel, passing hideSources on
            // to ResolveType. The lambda captures the locator and resolves each time it is
            // invoked, so AddDialogObjectTreeModel only has to be registered before the first
            // call, as it is further down.
            serviceLocator.RegisterInstance<Func<bool, AddDialogObjectTreeModel>>(hideSources => serviceLocator.ResolveType<AddDialogObjectTreeModel>(hideSources));
            serviceLocator.RegisterType<IObjectBrowserUiService, ObjectBrowserUiServiceBase>(RegistrationType.Instance);
            serviceLocator.RegisterType<ILocalObjectBrowserUiService, LocalObjectBrowserUiService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IMachineObjectBrowserUiService, MachineObjectBrowserUiService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IAddDialogObjectBrowserUiService, AddDialogObjectBrowserUiService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserCopyPasteUiService, ObjectBrowserCopyPasteUiService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserDeleteUiService, ObjectBrowserDeleteUiService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserDeleteMultiUiService, ObjectBrowserDeleteMultiUiService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserDesignerService, ObjectBrowserDesignerProxy>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserDesignerRefreshService, ObjectBrowserDesignerRefreshService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserShellService, ObjectBrowserShellService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserChildrenFactory, ObjectBrowserChildrenFactory>(RegistrationType.Instance);
            serviceLocator.RegisterType<ISkipingObjectBrowserChildrenFactory, SkipingObjectBrowserChildrenFactory>(RegistrationType.Instance);
            serviceLocator.RegisterType<IFindObjectReferencesUiService, FindObjectReferencesUiService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IFindObjectReferencesService, FindObjectReferencesService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserPublishService, ObjectBrowserPublishService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserFileSystemService, ObjectBrowserFileSystemService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserDialogService, ObjectBrowserDialogService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserDialogViewModelFactory, ObjectBrowserDialogViewModelFactory>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectTreeCopyPasteHandler, ObjectTreeCopyPasteHandler>();

            serviceLocator.RegisterType<IObjectBrowserMainViewModel, ObjectBrowserMainViewModel>(RegistrationType.Instance);
            serviceLocator.RegisterType<AddDialogObjectTreeModel>();
            serviceLocator.RegisterType<IObjectMachineSourceViewModel, ObjectMachineSourceViewModel>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectMainTreeViewModel, ObjectTreeModel>();
            serviceLocator.RegisterType<NodeViewModelFactories>(RegistrationType.Instance);
            serviceLocator.RegisterType<ObjectTreeViewModelServices>(RegistrationType.Instance);
            serviceLocator.RegisterType<ObjectTreeViewModelLocalServices>(RegistrationType.Instance);
            serviceLocator.RegisterType<ObjectTreeViewModelMachineServices>(RegistrationType.Instance);
            serviceLocator.RegisterType<LibraryCollectionViewModel>();
            serviceLocator.RegisterType<ApplicationViewModel>();
            serviceLocator.RegisterType<AppVersionViewModel>();
            serviceLocator.RegisterType<ScreenViewModel>();
            serviceLocator.RegisterType<ElementViewModel>();
            serviceLocator.RegisterType<LibraryViewModel>();
            serviceLocator.RegisterType<ObjectNodeViewModel>();
            serviceLocator.RegisterType<ObjectNodeViewModelServices>(RegistrationType.Instance);
            serviceLocator.RegisterType<ContentNodeViewModel>();    
            serviceLocator.RegisterType<ObjectContentModel>();
            serviceLocator.RegisterType<IObjectBrowserEditBackupService, ObjectBrowserEditBackupService>();

            // The Platform, ProjectReferences, SourceControl and ProjectExplorer registries add
            // their own shell services to the same locator.
            Platform.ServiceRegistry.RegisterShellServices(serviceLocator);

            UiPath.Studio.ObjectBrowser.ProjectReferences.ServiceRegistry.RegisterShellServices(serviceLocator);

            ObjectBrowser.SourceControl.ServiceRegistry.Register(serviceLocator);

            ObjectBrowser.ProjectExplorer.ServiceRegistry.Register(serviceLocator);

            serviceLocator.RegisterType<EditObjectViewModelBaseServices>();
            serviceLocator.RegisterType<EditAppViewModel>();
            serviceLocator.RegisterType<EditAppVersionViewModel>();
            serviceLocator.RegisterType<EditAppAndVersionViewModel>();
            serviceLocator.RegisterType<EditScreenViewModel>();
            serviceLocator.RegisterType<EditElementViewModel>();
            serviceLocator.RegisterType<AddToLibraryViewModel>();

            serviceLocator.RegisterType<IObjectBrowserWindowManagementService, ObjectBrowserWindowManagementService>(RegistrationType.Instance);

            serviceLocator.RegisterType<IObjectNodeModel, ObjectNodeModel>();

            // ContentFactory's constructor needs IObjectBrowserShellService, which is registered
            // above.
            serviceLocator.RegisterType<IContentFactory, ContentFactory>(RegistrationType.Instance);

            serviceLocator.RegisterType<ObjectPublisher>();

            serviceLocator.RegisterType<IObjectBrowserAnalyticsService, ObjectBrowserAnalyticsService>(RegistrationType.Instance);
            serviceLocator.RegisterType<IObjectBrowserGovernanceService, ObjectBrowserGovernanceService>(RegistrationType.Instance);

            serviceLocator.RegisterType<ICommandFactory, CommandFactory>(RegistrationType.Instance);
            serviceLocator.RegisterType<GovernanceObjectBrowserProvider>(RegistrationType.Instance);

            serviceLocator.RegisterType<ObjectBrowserSettingsService>(RegistrationType.Instance);
            serviceLocator.RegisterType<ObjectBrowserValidator>(RegistrationType.Instance);
        }

        public static void InitializeInShellDomain(IServiceResolver serviceResolver, IProfile currentProfile)
        {
            if (!IsFeatureEnabled(currentProfile))
            {
                return;
            }

            // The shell service is initialized before the Platform, ProjectReferences and
            // ProjectExplorer registries initialize theirs; the analytics service is resolved last
            // only for the effect of constructing it.
            serviceResolver.ResolveType<IObjectBrowserShellService>().Initialize();

            UiPath.Studio.ObjectBrowser.Platform.ServiceRegistry.InitializeInShellDomain(serviceResolver);

            UiPath.Studio.ObjectBrowser.ProjectReferences.ServiceRegistry.InitializeInShellDomain(serviceResolver);

            ObjectBrowser.ProjectExplorer.ServiceRegistry.Initialize(serviceResolver);

            //initialize analytics
            serviceResolver.ResolveType<IObjectBrowserAnalyticsService>();
        }

        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator, IProfile currentProfile)
        {
            if (IsFeatureEnabled(currentProfile))
            {
                // The factory delegate runs only when the locator invokes it, so loading the
                // workflow assembly and creating the service happen then, not at registration
                // time.
                serviceLocator.RegisterType<IObjectBrowserWorkflowService>(sr => CreateWorkflowServiceInstance(sr), RegistrationType.Instance);
                // The cross-domain interface is served by resolving the workflow service and
                // casting it, so the reflected type must also implement IObjectBrowserCrossDomain
                // or the cast throws InvalidCastException.
                serviceLocator.RegisterType<IObjectBrowserCrossDomain>(sr => (IObjectBrowserCrossDomain)sr.ResolveType<IObjectBrowserWorkflowService>(), RegistrationType.Instance);
                serviceLocator.RegisterType<ILibraryService, LibraryServiceApi>(RegistrationType.Instance);
                serviceLocator.RegisterType<IObjectBrowserDesignerProxyClient, ObjectBrowserDesignerService>(RegistrationType.Instance);

                ObjectBrowser.SelectionWizard.ServiceRegistry.RegisterWorkflowServices(serviceLocator);
                Platform.ServiceRegistry.RegisterWorkflowServices(serviceLocator);
                ProjectReferences.ServiceRegistry.RegisterWorkflowServices(serviceLocator);
            }
            else
            {
                // With the flag off, ILibraryService still resolves, to a LibraryServiceApi built
                // with null, so consumers that depend on it can still be constructed.
                serviceLocator.RegisterInstance<ILibraryService>(new LibraryServiceApi(null));
            }
        }

        public static IObjectBrowserWorkflowService CreateWorkflowServiceInstance(IServiceResolver serviceResolver)
        {
            // Assembly.GetType returns null when the name is not found, and the overload below
            // then fails inside Activator.CreateInstance instead of returning null.
            var type = LoadWorkflowAssembly().GetType(WorkflowServiceClassName);
            return CreateWorkflowServiceInstance(serviceResolver, type);
        }

        /// <summary>
        /// Resolves one IFileSystem and five factory delegates and passes them by position, so the
        /// type needs a public constructor taking exactly these six arguments in this order;
        /// otherwise Activator.CreateInstance throws MissingMethodException. Passing factories lets
        /// the workflow service resolve those dependencies later, when it calls them.
        /// </summary>
        internal static IObjectBrowserWorkflowService CreateWorkflowServiceInstance(IServiceResolver serviceResolver, Type type)
        {
            var fileSystem = serviceResolver.ResolveType<IFileSystem>();
            var settingsServiceWrapper = serviceResolver.ResolveType<Func<ISettingsServiceWrapper>>();
            var platformFileSystemFactory = serviceResolver.ResolveType<Func<IPlatformFileSystem>>();
            var crossDomainWindowUtilsFactory = serviceResolver.ResolveType<Func<UiPath.Studio.Contracts.Application.ICrossDomainWindowUtils>>();
            var designerMonitorDispatcherFactory = serviceResolver.ResolveType<Func<IDesignerMonitorDispatcher>>();
            var objectSelectionServiceFactory = serviceResolver.ResolveType<Func<IObjectSelectionService>>();
            return (IObjectBrowserWorkflowService)Activator.CreateInstance(type, fileSystem, settingsServiceWrapper, platformFileSystemFactory, crossDomainWindowUtilsFactory, designerMonitorDispatcherFactory, objectSelectionServiceFactory);
        }

        private static Assembly LoadWorkflowAssembly()
        {
            // Reuses an assembly already loaded into the current AppDomain, matched on a FullName
            // that starts with the simple name (for example "UiPath.Studio.ObjectBrowser.Workflow,
            // Version=..."), so the same file is not loaded a second time.
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName.StartsWith(WorkflowAssemblyName));
            if (loaded != null)
            {
                return loaded;
            }
            // Otherwise loads the DLL from the directory that holds this assembly;
            // Assembly.LoadFrom throws if the file is not there.
            return Assembly.LoadFrom(
                Path.Combine(Path.GetDirectoryName(typeof(ServiceRegistry).Assembly.Location),
                WorkflowAssemblyName + ".dll"));
        }
    }
}
