/*
 * Builds and hosts a service locator inside a separate app domain and lets another domain reach
 * its services through remoting. The constructor creates a dispatcher service and an empty
 * locator. Setup then loads predefined assemblies and registers every service: the fixed list, the
 * module registries, and the services that depend on the expression language or the profile. After
 * that it applies the theme on the dispatcher, starts activity registration and sets several
 * static hooks from the locator. OnCrossDomainConnectionEstablished and GetService rely on those
 * registrations, and Dispose tears down the locator, the remoting link and the application, in
 * that order.
 */
using System;
using System.IO.Abstractions;
using System.Runtime.Remoting;
using UiPath.Activities.Api.Workflow.Configuration;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Telemetry;
using UiPath.Project;
using UiPath.Studio.ObjectBrowser;
using UiPath.Studio.Orchestrator.Assets;
using UiPath.Studio.Analytics;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App;
using UiPath.Studio.App.Activity;
using UiPath.Studio.App.Configuration;
using UiPath.Studio.App.Desktop.License;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Resources;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.App.Desktop.Wrappers;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.App.URL;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Application;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Contracts.WinApi;
using UiPath.Studio.ContractsImplementations;
using UiPath.Studio.Core.ContractsImplementations.Native;
using UiPath.Studio.Plugin.Workflow.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Analytics;
using UiPath.Studio.Plugin.Workflow.Analytics.CrossDomain;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.CSharp;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.VisualBasic;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Services;
using UiPath.Studio.Plugin.Workflow.CSharp;
using UiPath.Studio.Plugin.Workflow.DataBase;
using UiPath.Studio.Plugin.Workflow.DataManager;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.Debugger;
using UiPath.Studio.Plugin.Workflow.Errors;
using UiPath.Studio.Plugin.Workflow.Execution;
using UiPath.Studio.Plugin.Workflow.ExpressionCompiler;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.Completion;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Autocomplete;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.BusinessExpressionTextBox;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.RegularExpressionTextBox;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Resources;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Services;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.Services;
using UiPath.Studio.Plugin.Workflow.FindReferences;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.QA;
using UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;
using UiPath.Studio.Plugin.Workflow.Robot;
using UiPath.Studio.Plugin.Workflow.Search;
using UiPath.Studio.Plugin.Workflow.Serializer;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Analytics;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.SyntaxLanguage;
using UiPath.Studio.Plugin.Workflow.Tutorial;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.Validation;
using UiPath.Studio.Plugin.Workflow.VBasic;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;
using UiPath.Studio.Plugin.Workflow.WorkflowDiff;
using UiPath.Studio.Plugin.Workflow.WorkflowDiff.Services;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Services;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Theme;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Variables;
using UiPath.Studio.Plugin.Workflow.Wrappers;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shared.MVVM.Services;
using UiPath.Studio.Shared.Services;
using UiPath.Studio.Shared.Utilities;
using UiPath.Studio.Shell.Services;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio.Contracts.MVVM;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// Deriving from MarshalByRefObject means a caller in another app domain holds a proxy to this
    /// instance, and every call runs here.
    /// </summary>
    public class AppDomainServiceHost : MarshalByRefObject, IServiceLocatorExposer, IAppDomainServiceHost, IServiceHost, IDisposable
    {
        /// <summary>
        /// One dispatcher is shared by this whole domain. It is registered in the locator, wrapped
        /// by the exception service, used by LoadTheme and set as
        /// CommandBase.GlobalDispatcherService during Setup.
        /// </summary>
        private readonly IDispatcherService _dispatcherService;
        /// <summary>
        /// The host owns this locator. Setup fills it, GetService and the other members read from
        /// it, and Dispose disposes it.
        /// </summary>
        private readonly IServiceLocator _serviceLocator;

        /// <summary>
        /// The locator is created last, after the dispatcher and after
        /// CrossAppDomainUtils.MakeSureApplicationExists has run. No service is registered here;
        /// that waits for Setup.
        /// </summary>
        public AppDomainServiceHost()
        {
            _dispatcherService = new DispatcherService();
            CrossAppDomainUtils.MakeSureApplicationExists();
            _serviceLocator = Studio.App.ServiceLocator.ServiceLocator.New();
        }

        /// <summary>
        /// As an explicit interface implementation, the locator can be reached only through an
        /// IServiceLocatorExposer reference, not through the class's public members.
        /// </summary>
        IServiceLocator IServiceLocatorExposer.ServiceLocator => _serviceLocator;

        /// <summary>
        /// Reads registrations made in RegisterETBIfNeeded, so Setup must have run first.
        /// </summary>
        public void OnCrossDomainConnectionEstablished()
        {
            // With ?. nothing happens when no look-and-feel is registered, which is the case when
            // the profile does not allow the enhanced expression text box.
            _serviceLocator.TryResolveType<IExpressionTextBoxLookAndFeel>()?.Enable();

            var expressionServiceFactory = _serviceLocator.TryResolveType<Func<IExpressionService>>();
            // The factory is invoked without a null check, so a Func<IExpressionService> must be
            // resolvable. Outside the Business profile, RegisterETBIfNeeded registers one that
            // returns null, and the block below is skipped.
            var expressionService = expressionServiceFactory();
            if (expressionService != null)
            {
                // Outside the Business profile this factory is registered to return null, so in
                // that case only the dynamic provider below gets registered.
                var textComposerFactory = _serviceLocator.TryResolveType<Func<TextComposerPreviewProvider>>();
                var textComposer = textComposerFactory();
                if (textComposer != null)
                    expressionService.RegisterCustomProvider(typeof(ExpressionPreviewProvider), textComposer);
                // Both providers are registered under the same ExpressionPreviewProvider key. The
                // text composer goes first when there is one, and the dynamic provider is always
                // added whenever an expression service exists.
                expressionService.RegisterCustomProvider(typeof(ExpressionPreviewProvider), new DynamicExpressionPreviewProvider());
            }
        }

        /// <summary>
        /// The order matters. All services are registered before anything is resolved, the theme
        /// and activity registration need services from that step, and the static hooks at the end
        /// read from the filled locator. The trace marks bracket the phases so that a slow or
        /// failing phase can be located.
        /// </summary>
        public void Setup(AppDomainServiceHostArgs args)
        {
            TraceUtils.TryTraceAccess(this, "Start");
            // Runs before any service is registered.
            LoadPredefinedAssemblies();
            TraceUtils.TryTraceAccess(this, "BeforeRegisterServices");
            RegisterServices(args);
            TraceUtils.TryTraceAccess(this, "AfterRegisterServices");
            // LoadTheme resolves IAppDomainThemeService, so it can only run after
            // RegisterServices.
            LoadTheme(args.Theme);
            FireActivitiesRegistration(args.AssemblyContainer, args.ProjectProfile, args.TargetFramework);
            ApplicationUtils.LoadActiproStringResources();
            ApplicationUtils.SetApplicationWideProperties();
            // The result is discarded. Resolving the singleton here forces it to be created during
            // Setup rather than on first use.
            _serviceLocator.ResolveType<ISyntaxService>();
            // This is the second entity-registry call. RegisterServices already made the
            // registration call, and this setup call follows once all services and activities are
            // in place.
            Entities.ServiceRegistry.SetupInWorkflowDomain(_serviceLocator, args.AssemblyContainer);
            // Gives command objects created in this domain the same dispatcher that the locator
            // hands out.
            CommandBase.GlobalDispatcherService = _dispatcherService;
            // Registers the locator's IWorkflowDesignerContract singleton, a
            // WorkflowDesignerContract, with a static registry.
            WorkflowDesignerContractRegistry.Register(_serviceLocator.ResolveType<IWorkflowDesignerContract>());
            TraceUtils.TryTraceAccess(this, "End");
        }

        /// <summary>
        /// The assignment runs inside the dispatcher's Invoke rather than directly on the calling
        /// thread. The theme service is resolved before that, on the calling thread.
        /// </summary>
        private void LoadTheme(Theme theme)
        {
            var themeService = _serviceLocator.ResolveType<IAppDomainThemeService>();
            _dispatcherService.Invoke(
                delegate
                {
                    themeService.CurrentTheme = theme;
                }, true);
        }

        /// <summary>
        /// Passes the container, profile and target framework from the setup arguments straight to
        /// the registered activities registration service.
        /// </summary>
        private void FireActivitiesRegistration(IAssemblyContainer assemblyContainer, ProjectProfile projectProfile, UiPath.Shared.TargetFramework targetFramework)
        {
            _serviceLocator.ResolveType<IActivitiesRegistrationService>().FireRegistration(assemblyContainer, projectProfile, targetFramework);
        }

        /// <summary>
        /// The culture is applied to the whole current app domain, not just to this object.
        /// </summary>
        public void TrySetCulture(string cultureName)
        {
            AppDomain.CurrentDomain.TrySetCulture(cultureName);
        }

        /// <summary>
        /// The locator is disposed first, so services are released while the remoting link and the
        /// application still exist. Next, RemotingServices.Disconnect cuts off proxies held in
        /// other domains. The application shutdown comes last, and no trace mark follows it.
        /// </summary>
        public void Dispose()
        {
            TraceUtils.TryTraceAccess(this, "BeforeDisposeServiceLocator");
            _serviceLocator.Dispose();
            TraceUtils.TryTraceAccess(this, "AfterDisposeServiceLocator");

            TraceUtils.TryTraceAccess(this, "BeforeDisconnectRemotingServices");
            RemotingServices.Disconnect(this);
            TraceUtils.TryTraceAccess(this, "AfterDisconnectRemotingServices");
            TraceUtils.TryTraceAccess(this, "BeforeAppShutdown");
            ApplicationUtils.ShutdownApplication();
        }

        /// <summary>
        /// Resolves the service and returns it only if the instance derives from
        /// MarshalByRefServiceBase, so what reaches a caller in another domain is a remotable
        /// service. A null result also fails the is check and throws. For example, a service
        /// registered as a plain class throws InvalidOperationException.
        /// </summary>
        public TService GetService<TService>()
        {
            TraceUtils.TryTraceAccess(this);
            TService tService = _serviceLocator.ResolveType<TService>();

            if (!(tService is MarshalByRefServiceBase))
            {
                throw new InvalidOperationException(ExceptionMessages.ServiceInstanceMustInheritFromMarshalByRefServiceBase);
            }

            return tService;
        }

        /// <summary>
        /// In .NET remoting, returning null gives the object an unlimited lease, so the proxy stays
        /// valid until Dispose disconnects it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Order matters in two ways. Calls that resolve services, such as RegisterServiceLoaders,
        /// come after the registrations they need. Several module registries receive the profile
        /// read at the start. Registrations with two or three interface arguments map each
        /// interface onto the same implementation type.
        /// </summary>
        private void RegisterServices(AppDomainServiceHostArgs args)
        {
            ProfileProxy profileProxy = args.ProfileProxy;
            var projectLanguage = args.ProjectLanguage;

            // The profile is read once here for the module registries.
            // RegisterProfileDependentServices reads it again from the same proxy.
            var profile = profileProxy.GetProfile();
            // The activities' icon finder names the same theme service by its project process interface.
            _serviceLocator.RegisterType<IAppDomainThemeService, IThemeResourceService, IProjectProcessThemeService, AppDomainThemeService>(RegistrationType.Singleton);
            _serviceLocator.RegisterInstance(_dispatcherService);
            // The activity loader reads the assemblies of the container that the host's arguments carry.
            _serviceLocator.RegisterInstance(args.AssemblyContainer);
            PerformanceLogSingleton.Register(_serviceLocator);
            // Exceptions in this domain are handled through the dispatcher, which is why this
            // service is built around the shared dispatcher.
            IAppDomainExceptionService appDomainExceptionService = new AppDomainDispatcherExceptionService(_dispatcherService);
            _serviceLocator.RegisterInstance(appDomainExceptionService);
            ExternalLicenses.Register();
            _serviceLocator.RegisterType<IResourceIconsService, ResourceIconsService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<ICommandFactory, CommandFactory>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IOutputLoggerService, OuputLoggerService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IActivitiesSearchLocationService, IActivitiesSearchLocationProjectService, ActivitiesSearchLocationService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IAddActivitySearchCommandService, AddActivitySearchCommandService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IDesignerSearchLocation, DesignerSearchLocation>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IDesignerSearchLocationProjectService, DesignerSearchLocationProjectService>(RegistrationType.Singleton);
            // Transient, so each resolution returns a new instance.
            _serviceLocator.RegisterType<IDesignerXamlLoadErrorService, XamlLoadErrorService>(RegistrationType.Transient);
            _serviceLocator.RegisterType<IWorkflowManagementService, WorkflowManagementService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<WorkflowInfoSerializerFactory>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IActivityIconFinder, ActivityIconFinder>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IInstanceCreator, ActivatorWrapper>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IActivityLoaderService, ActivityLoaderService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IActivityMetadataInformationService, ActivityMetadataInformationService>(RegistrationType.Singleton);
            // The activities' registration, loader and icon finder read the packages' metadata, the types' original
            // designers, the activities' data ids and their packages through these.
            _serviceLocator.RegisterType<Presentation.IActivityViewModelService, Presentation.ActivityViewModelService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IDefaultDesignerService, DefaultDesignerService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IActivitiesByDataIdProvider, UiPath.Studio.Activities.Api.IActivityFactoryService, ActivityFactoryService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IPackageHelperService, PackageHelperService>(RegistrationType.Singleton);
            // The settings asked of the shell, and its change notices, through the shell's settings endpoint.
            _serviceLocator.RegisterType<ISettingsServiceWrapper, Shared.ExpressionEditor.Models.ISettingsServiceWrapperProjectEndpoint, SettingsServiceWrapper>(RegistrationType.Singleton);
            // The activities' registration collects the packages' metadata and hands them the design API through these.
            _serviceLocator.RegisterType<Project.Models.IActivitiesMetadataReader, Project.Models.ActivitiesMetadataReaderService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IActivitiesMetadataService, ActivitiesMetadataService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IMetadataApiRegistrationService, MetadataApiRegistrationService>(RegistrationType.Singleton);
            // The activities' synonyms: the loader fills them, the metadata registration reads them (one service).
            _serviceLocator.RegisterType<Shared.RegistrationContract.IActivitySynonymService, IActivitySynonymLoader, ActivitySynonymService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IDesignerFileService, DesignerFileService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IDesignerCommandsService, DesignerCommandsService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IDesignerViewService, IExpressionEditorObserver, DesignerViewService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IDesignerRepository, DesignerRepository>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IFileSystem, FileSystem>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IAppLauncherService, AppLauncherService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IFavoriteActivitiesService, FavoriteActivitiesService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IRecentActivitiesService, RecentActivitiesService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IDocumentationLinksService, DocumentationLinksService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IPathConstants, PathConstants>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IAppConfiguration, AppConfiguration>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<ISyntaxService, SyntaxService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IWorkflowImportReferenceService, WorkflowImportReferenceService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IUtilitiesInWorkflowAppDomain, UtilitiesInWorkflowAppDomain>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IInvokeWorkflowService, InvokeWorkflowService>(RegistrationType.Singleton);
            // Registered under both IAnalyticsProvider and IAnalyticsProxy. Later in this method
            // the static AnalyticsClient.Resolver is set to this locator.
            _serviceLocator.RegisterType<IAnalyticsProvider, IAnalyticsProxy, AnalyticsSecondAppDomainProvider>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IRefactoringsService, RefactoringsService>(RegistrationType.Singleton);

            // Transient, so each request for a designer or a designer builder gets its own object.
            _serviceLocator.RegisterType<IWorkflowDesigner, DesignerWrapper>(RegistrationType.Transient);
            _serviceLocator.RegisterType<IDesignerThemeBehavior, DesignerThemeBehavior>(RegistrationType.Transient);
            _serviceLocator.RegisterType<IDesignerThemeService, DesignerThemeService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IDesignerIconsService, DesignerIconsService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IDesignerBuilder, DesignerBuilder>(RegistrationType.Transient);
            _serviceLocator.RegisterType<ISecondDomainLoaderService, IServiceLoaderRegistry, SecondDomainLoaderService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<PropertyGridWrapper>(RegistrationType.Transient);
            _serviceLocator.RegisterType<IDesignerPropertyGridInfoBarService, IDesignerPropertyGridRepository, DesignerPropertyGridService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IAutomationToolsService, AutomationToolsService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<ISimpleMessageBoxService, ISimpleMessageBoxServiceProxy, SimpleMessageBoxService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IXamlMigrationService, XamlMigrationService>(RegistrationType.Singleton);
            // WorkflowXamlSerializer serves as both writer and reader. Both registrations are
            // transient, so a resolved reader and a resolved writer are separate instances.
            _serviceLocator.RegisterType<IWorkflowXamlWriter, WorkflowXamlSerializer>(RegistrationType.Transient);
            _serviceLocator.RegisterType<IWorkflowXamlReader, WorkflowXamlSerializer>(RegistrationType.Transient);
            _serviceLocator.RegisterType<IWorkflowArgumentService, WorkflowArgumentService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IAdvancedDocumentVariablesService, DocumentVariablesService> (RegistrationType.Transient);
            _serviceLocator.RegisterType<IWorkflowContentExtractor, WorkflowContentExtractorWrapper>(RegistrationType.Singleton);

            _serviceLocator.RegisterType<IAppdomainApplicationInfoService, IAppdomainApplicationInfoProxy, AppdomainApplicationInfoService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IWorkflowDesignerInfo, WorkflowDesignerInfo>(RegistrationType.Singleton);
            // The factory lambda resolves IProjectTelemetryService, which is registered further
            // down as WorkflowDomainContextProvider. It must therefore not run before that
            // registration.
            _serviceLocator.RegisterType<ITelemetryProxy>(sr => sr.ResolveType<IProjectTelemetryService>().CreateProxy(), RegistrationType.Singleton);
            _serviceLocator.RegisterType<IWorkflowDesignerContract, WorkflowDesignerContract>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IXamlFileMigration, XamlFileMigration>(RegistrationType.Singleton);

            _serviceLocator.RegisterType<IWorkflowDiffService, WorkflowDiffService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<WorkflowDiffContext>(RegistrationType.Transient);
            _serviceLocator.RegisterType<DiffViewModel>(RegistrationType.Transient);
            _serviceLocator.RegisterType<DiffFileInfo>(RegistrationType.Transient);
            _serviceLocator.RegisterType<IDiffMessagingService, DiffMessagingService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<ISelectFilesService, SelectFilesService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<ITypeResolverService, TypeResolverService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<ITypeInformationFactory, TypeInformationFactory>(RegistrationType.Singleton);
            // From here the module registries add their own services. Some of them take the
            // profile read above, and the syntax-language registry takes the project's expression
            // language instead.
            ActivitiesGenerator.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator);
            _serviceLocator.RegisterType<IProjectWrapper, IProjectWrapperProxy, ProjectWrapperService>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IActivityIconService, IActivityQueryService, ActivityQueryService>(RegistrationType.Singleton);
            global::UiPath.Studio.Orchestrator.Assets.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator);
            Project.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator);
            Robot.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator);
            CSharp.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator);
            Debugger.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator, profile);
            Execution.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator);
            ExpressionEditor.ServiceRegistry.RegisterInSecondDomain(_serviceLocator);
            UiPath.Activities.Api.Workflow.Configuration.ServiceRegistry.RegisterInSecondDomain(_serviceLocator);
            Wizards.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator, profile);
            WorkflowHandling.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator, profile);
            Validation.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator, profile);
            Patches.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator);
            Errors.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator);
            SyntaxLanguage.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator, projectLanguage);
            Toolbox.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator);
            ObjectBrowser.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator, profile);
            global::UiPath.Studio.App.Desktop.Wrappers.ServiceRegistry.Register(_serviceLocator);
            DataBase.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator);
            // An expression language other than Visual Basic or C# throws NotImplementedException
            // here and ends Setup.
            RegisterLanguageDependantServices(profile, projectLanguage);
            Entities.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator);
            FindReferences.ServiceRegistry.RegisterInWorkflowDomain(_serviceLocator, profile);
            WorkflowTutorialServiceRegistry.RegisterProjectServices(_serviceLocator, profile);
            _serviceLocator.RegisterType<IWindowFactory, WindowFactory>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IWindow, SecondAppDomainWindowWrapper>(RegistrationType.Transient);
            _serviceLocator.RegisterType<ICrossDomainWindowUtils, CrossDomainWindowUtils> (RegistrationType.Singleton);
            _serviceLocator.RegisterType<INativeWindowMethods, NativeWindowMethods>(RegistrationType.Singleton);
            // A single filter instance is registered under three interfaces, so all three names
            // resolve to the same object and share its state.
            _serviceLocator.RegisterInstance(
                new DesignerBrowsableAssemblyFilter(),
                typeof(IBrowsableAssemblyFilter),
                typeof(IBlacklistAssemblyFilter),
                // The activities' registration hides and shows assemblies through it under this name.
                typeof(IDesignerAssemblyFilterService));
            _serviceLocator.RegisterInstance(_dispatcherService);
            _serviceLocator.RegisterType<ITimerFactory, SystemTimerFactory>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<RequestAddActivitySearchBehavior>(RegistrationType.Transient);
            _serviceLocator.RegisterType<AddToRecentsOnDropEndActivityBehavior>(RegistrationType.Transient);
            // WorkflowDomainContextProvider backs both IInterDomainContextProvider and the
            // IProjectTelemetryService that the telemetry proxy factory above resolves.
            _serviceLocator.RegisterType<IInterDomainContextProvider, IProjectTelemetryService, WorkflowDomainContextProvider>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<ITelemetryHelper, TelemetryHelperWrapper>(RegistrationType.Singleton);
            // Registers the profile itself plus the flag-dependent services, including the
            // expression text box set used by OnCrossDomainConnectionEstablished.
            RegisterProfileDependentServices(profileProxy);
            QA.ServiceRegistry.RegisterWorkflowDomainServices(_serviceLocator, profile);
            // Hands this locator to the static AnalyticsClient, so analytics lookups elsewhere in
            // the domain resolve from it.
            AnalyticsClient.Resolver = _serviceLocator;
            WorkflowAnalyzer.ServiceRegistry.RegisterProjectServices(_serviceLocator, profile);
            // This resolves services rather than registering them, so it comes after the
            // registrations above.
            RegisterServiceLoaders(profile);
            TLSManager.SetRequiredTLSVersion();
            // A static setting, so every later use of WorkflowInvokeFactory in this domain sees
            // the project's language.
            WorkflowInvokeFactory.ExpressionLanguage = args.ProjectLanguage;
        }

        /// <summary>
        /// Only Visual Basic and C# are handled. Any other value throws, with the enum name as the
        /// message.
        /// </summary>
        private void RegisterLanguageDependantServices(IProfile profile, ExpressionLanguage expressionLanguage)
        {
            switch (expressionLanguage)
            {
                case ExpressionLanguage.VisualBasic:
                    RegisterVisualBasicDependantServices(profile);
                    break;
                case ExpressionLanguage.CSharp:
                    RegisterCSharpDependantServices(profile);
                    break;
                default:
                    throw new NotImplementedException(expressionLanguage.ToString());
            }
        }

        /// <summary>
        /// The tokenizer and compiler are always registered. The condition and arithmetic
        /// tokenizers and the validator are registered only when the profile allows the enhanced
        /// expression text box. Otherwise each gets a Func that returns null, so resolving the
        /// factory still works but yields null.
        /// </summary>
        private void RegisterCSharpDependantServices(IProfile profile)
        {
            _serviceLocator.RegisterType<IExpressionTokenizer, CSharpExpressionTokenizer>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IExpressionCompiler, CSharpExpressionCompiler>(RegistrationType.Singleton);

            if (profile.AllowsEnhancedExpressionTextBox())
            {
                _serviceLocator.RegisterType<IConditionTokenizer, CSharpConditionTokenizer>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<IArithmeticTokenizer, CSharpArithmeticTokenizer>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<IExpressionValidator, CSharp.CSharpExpressionValidator>(RegistrationType.Singleton);
            }
            else
            {
                _serviceLocator.RegisterInstance<Func<IConditionTokenizer>>(() => null);
                _serviceLocator.RegisterInstance<Func<IArithmeticTokenizer>>(() => null);
                _serviceLocator.RegisterInstance<Func<IExpressionValidator>>(() => null);
            }
        }

        /// <summary>
        /// Same layout as the C# method, with the Visual Basic implementations in each slot.
        /// </summary>
        private void RegisterVisualBasicDependantServices(IProfile profile)
        {
            _serviceLocator.RegisterType<IExpressionTokenizer, VisualBasicExpressionTokenizer>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IExpressionCompiler, VisualBasicExpressionCompiler>(RegistrationType.Singleton);

            if (profile.AllowsEnhancedExpressionTextBox())
            {
                _serviceLocator.RegisterType<IConditionTokenizer, VisualBasicConditionTokenizer>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<IArithmeticTokenizer, VisualBasicArithmeticTokenizer>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<IExpressionValidator, VBasic.VisualBasicExpressionValidator>(RegistrationType.Singleton);
            }
            else
            {
                _serviceLocator.RegisterInstance<Func<IConditionTokenizer>>(() => null);
                _serviceLocator.RegisterInstance<Func<IArithmeticTokenizer>>(() => null);
                _serviceLocator.RegisterInstance<Func<IExpressionValidator>>(() => null);
            }
        }

        /// <summary>
        /// There are three outcomes. With the enhanced text box and profile key Business, the full
        /// business set is registered, including IExpressionService and
        /// TextComposerPreviewProvider. With the enhanced text box and any other key, only the
        /// regular components are registered, plus the null factories. Without the enhanced text
        /// box, only the null factories are registered.
        /// </summary>
        private void RegisterETBIfNeeded(IProfile profile)
        {
            // Each of these factories returns null. OnCrossDomainConnectionEstablished calls the
            // expression service and text composer factories and treats null as the absence of the
            // service.
            void RegisterCrossProfileETBDummyServices()
            {
                _serviceLocator.RegisterInstance<Func<TextComposerPreviewProvider>>(() => null);
                _serviceLocator.RegisterInstance<Func<IExpressionService>>(() => null);
                _serviceLocator.RegisterInstance<Func<IBusinessExtensionsService>>(() => null);
                _serviceLocator.RegisterInstance<Func<IAutoCompleteEnhancerService>>(() => null);
                _serviceLocator.RegisterInstance<Func<IExpressionMenuProviderOrderingService>>(() => null);
            }

            if (profile.AllowsEnhancedExpressionTextBox())
            {
                // A case-sensitive string comparison: only the exact key "Business" takes this
                // branch.
                if (profile.ProfileKey == "Business")
                {
                    _serviceLocator.RegisterType<ITextBoxResources, BusinessTextBoxViewResources>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<ICustomExpressionTextBoxComponentProvider, BusinessExpressionTextBoxComponentProvider>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IExpressionTextBoxLookAndFeel, BusinessExpressionTextBoxLookAndFeel>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IExpressionPopupButtonOptions, BusinessExpressionPopupButtonOptions>(RegistrationType.Singleton);
                    // A single BusinessExpressionMenuProvider type backs the menu provider, the
                    // menu factory services and the menu context factory.
                    _serviceLocator.RegisterType<IExpressionMenuProvider, IMenuFactoryServices, IMenuFactoryContextFactory, BusinessExpressionMenuProvider>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<TextComposerPreviewProvider>(RegistrationType.Singleton);
                    // ExpressionService also serves as IProjectResourceActionFactoriesProvider.
                    _serviceLocator.RegisterType<IExpressionService, IProjectResourceActionFactoriesProvider, ExpressionService>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IBusinessExtensionsService, BusinessExtensionsService>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IAutoCompleteEnhancerService, BusinessAutoCompleteEnhancerService>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IExpressionMenuProviderOrderingService, ExpressionMenuProviderOrderingService>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IActivityBindingService, BusinessActivityBindingService>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IActivityInfoAttributeService, ActivityInfoAttributeService>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IDesignTimeExpressionExpanderService, DesignTimeExpressionExpanderService>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IExternalToolLifecycleManager, ExternalToolLifecycleManager>(RegistrationType.Singleton);
                }
                else
                {
                    _serviceLocator.RegisterType<ICustomExpressionTextBoxComponentProvider, RegularExpressionTextBoxComponentProvider>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IExpressionTextBoxLookAndFeel, RegularExpressionTextBoxLookAndFeel>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IExpressionPopupButtonOptions, RegularExpressionPopupButtonOptions>(RegistrationType.Singleton);
                    _serviceLocator.RegisterType<IExpressionMenuProvider, RegularExpressionMenuProvider>(RegistrationType.Singleton);
                    RegisterCrossProfileETBDummyServices();
                }
            }
            else
            {
                RegisterCrossProfileETBDummyServices();
            }
        }

        /// <summary>
        /// Reads the profile again, registers that instance in the locator, and then picks
        /// implementations from its flags and key. Where a feature is off, several services get a
        /// Func that returns null instead of an implementation.
        /// </summary>
        private void RegisterProfileDependentServices(ProfileProxy profileProxy)
        {
            var profile = profileProxy.GetProfile();
            _serviceLocator.RegisterInstance(profile);
            // When the flag is on, both services are registered as singletons. When it is off,
            // both get factories that return null.
            if (profile.GetFlag("EnableCommonScenarios"))
            {
                _serviceLocator.RegisterType<ICommonScenariosService, CommonScenariosService>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<IContextTraceService, ContextTraceService>(RegistrationType.Singleton);
            }
            else
            {
                _serviceLocator.RegisterInstance<Func<ICommonScenariosService>>(() => null);
                _serviceLocator.RegisterInstance<Func<IContextTraceService>>(() => null);
            }

            RegisterETBIfNeeded(profile);
            _serviceLocator.RegisterType<IDesignerConfigurationBehaviorRepository, DesignerConfigurationBehaviorRepository>(RegistrationType.Singleton);

            // The flag takes precedence over the key. A profile with
            // UseDesignerBusinessCustomizations gets the business configuration whatever its key.
            // Otherwise StudioPro hands the choice to the QA registry, and any other key gets the
            // default transient configuration.
            if (profile.GetFlag("UseDesignerBusinessCustomizations"))
            {
                _serviceLocator.RegisterType<IDesignerConfiguration, BusinessDesignerConfiguration>(RegistrationType.Transient);
            }
            else if (profile.ProfileKey == "StudioPro")
            {
                QA.ServiceRegistry.RegisterDesignerConfiguration(_serviceLocator);
            }
            else
            {
                _serviceLocator.RegisterType<IDesignerConfiguration, DefaultDesignerConfiguration>(RegistrationType.Transient);
            }

            // When the flag is off, only IWorkspaceService gets a null-returning factory.
            // IWorkbookApplicationService receives no registration in that case.
            if (profile.GetFlag("AllowWorkspaceWorkbookOperations"))
            {
                _serviceLocator.RegisterType<IWorkbookApplicationService, WorkbookApplicationService>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<IWorkspaceService, WorkspaceService>(RegistrationType.Singleton);
            }
            else
            {
                _serviceLocator.RegisterInstance<Func<IWorkspaceService>>(() => null);
            }

            // Both branches register an IToolboxWindowService, so it always resolves. Only the
            // implementation and the transient view-model type differ.
            if (profile.GetFlag("UseBusinessToolboxControl"))
            {
                _serviceLocator.RegisterType<IToolboxWindowService, BusinessToolboxWindowService>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<Toolbox.BusinessToolbox.BusinessToolboxControlViewModel>(RegistrationType.Transient);
            }
            else
            {
                _serviceLocator.RegisterType<IToolboxWindowService, ToolboxWindowService>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<Toolbox.ToolboxControlViewModel>(RegistrationType.Transient);
            }

            _serviceLocator.RegisterType<ISimpleDocumentServiceProxy, ISimpleDocumentService, SimpleDocumentService>(RegistrationType.Singleton);

            // DataManagerViewModel is a singleton when the window is shown. When it is not, the
            // menu provider, the window service and the view model each get a null-returning
            // factory.
            if (profile.GetFlag("ShowDataManagerWindow"))
            {
                _serviceLocator.RegisterType<IBusinessResourceActionService, BusinessResourceActionService>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<IProjectResourceFactoryServices, ProjectResourceFactoryServices>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<IDataManagerMenuProvider, DataManagerMenuProvider>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<IDataManagerWindowService, DataManagerWindowService>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<DataManagerViewModel>(RegistrationType.Singleton);
            }
            else
            {
                _serviceLocator.RegisterInstance<Func<IDataManagerMenuProvider>>(() => null);
                _serviceLocator.RegisterInstance<Func<IDataManagerWindowService>>(() => null);
                _serviceLocator.RegisterInstance<Func<DataManagerViewModel>>(() => null);
            }

            // Like the check in RegisterETBIfNeeded, this compares the key exactly. Only Business
            // gets the business URL service, the designer decorator and the header behavior.
            if (profile.ProfileKey == "Business")
            {
                _serviceLocator.RegisterType<IUrlService, BusinessUrlService>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<IDesignerDecoratorService, BusinessDesignerDecoratorService>(RegistrationType.Singleton);
                _serviceLocator.RegisterType<HideDesignerHeaderMesssageBehavior>(RegistrationType.Transient);
            }
            else
            {
                _serviceLocator.RegisterType<IUrlService, DevelopmentUrlService>(RegistrationType.Singleton);
            }
        }

        /// <summary>
        /// Resolves the loader registry, which is the SecondDomainLoaderService singleton also
        /// registered as ISecondDomainLoaderService, and adds the refactorings service and the
        /// wizard repository to it. Resolving them here creates those singletons during Setup.
        /// </summary>
        private void RegisterServiceLoaders(IProfile profile)
        {
            var serviceLoaderRegistry = _serviceLocator.ResolveType<IServiceLoaderRegistry>();
            var refactoring = _serviceLocator.ResolveType<IRefactoringsService>();
            var wizard = _serviceLocator.ResolveType<IWizardRepository>();

            serviceLoaderRegistry.RegisterServiceLoader(refactoring);
            serviceLoaderRegistry.RegisterServiceLoader(wizard);
        }

        /// <summary>
        /// Each property is read and the value discarded, so its getter runs now, at the start of
        /// Setup and before any service is registered.
        /// </summary>
        private void LoadPredefinedAssemblies()
        {
            _ = ActivityHelper.SystemActivities;
            _ = ActivityHelper.SystemActivitiesPresentation;
            _ = ActivityHelper.SystemActivitiesCorePresentation;
        }
    }
}
