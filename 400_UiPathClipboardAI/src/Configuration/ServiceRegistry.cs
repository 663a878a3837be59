/*
 * Wires the clipboard AI component into a service container. Register receives an IServiceRegister
 * and, for each contract, registers a singleton factory lambda that builds the implementation from
 * other contracts fetched through the resolver r. Many factories ask for contracts registered
 * further down, such as IConfigService or IWindowManager, so the order of these lines is not the
 * order of construction; what counts is that each requested contract is registered by the time its
 * factory runs. Where two factories would otherwise need each other, as TelemetryService and
 * ConfigService do, one side asks through GetLazy instead of Get. The using aliases pick which of
 * two same-named contracts a bare name means, and a few registrations spell out full names to
 * reach the other one.
 */
namespace UiPath.ClipboardAI.Configuration;

using UiPath.ClipboardAI.Services;
using UiPath.ClipboardAI.Services.Auth;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.Shared.Recorder.Main.Contracts;
using UiPath.Shared.Recorder.Services.Contracts;
using UiPath.Shared.Recorder.WindowsApi;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.GoogleSheets;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.API;
using UiPath.UIAutomationNext.API.Contracts;
using UiPath.UIAutomationNext.Logger;
using IWin32Service = UiPath.UIAutomationNext.Contracts.IWin32Service;
// The program's own telemetry, config data and user id services, not the semantic activities' ones of the same names.
using ITelemetryService = UiPath.ClipboardAI.Services.Contracts.ITelemetryService;
using IConfigDataService = UiPath.ClipboardAI.Services.Contracts.IConfigDataService;
using UserIdService = UiPath.ClipboardAI.Services.UserIdService;
using ConfigDataService = UiPath.ClipboardAI.Services.ConfigDataService;

/// <summary>
/// Contains extensions and helper methods for UIAutomationNext.Contracts.IServiceRegister
/// to register this component's Services.
/// </summary>
internal static class ServiceRegistry
{
    /// <summary>
    /// Called once with the container to fill; it only adds registrations and returns nothing.
    /// Constructor arguments in every factory are positional, so when a constructor changes, its
    /// argument list here must be kept in the same order.
    /// </summary>
    public static void Register(IServiceRegister register)
    {
        #region Services

        #region ---- OrchestratorSystemBucketsServiceFactory
        // DataCollectionService just below is the only factory in this method that asks for this
        // buckets factory, which needs nothing but the access provider.
        register.RegisterSingleton<IOrchestratorSystemBucketsServiceFactory>(r => new OrchestratorSystemBucketsServiceFactory(r.Get<IAccessProviderService>()));
        #endregion
        #region ---- DataCollectionService
        // Through IDiagnosticsService and ISemaHttpClientBuilder this service reaches
        // IUserIdentityProvider and then IRobotClientAccessProvider, which takes telemetry only
        // through GetLazy; with a plain Get there, TelemetryService, which takes this service,
        // would end up depending on itself.
        register.RegisterSingleton<IDataCollectionService>(r => new DataCollectionService(
            r.Get<ISemaHttpClientBuilder>(),
            r.Get<IConfigService>(),
            r.Get<IOrchestratorSystemBucketsServiceFactory>(),
            r.Get<IDiagnosticsService>(),
            r.Get<IOperationModeService>(),
            r.Get<ITaggedLoggerFactory>()));
        #endregion
        #region ---- telemetry service
        // Bare ITelemetryService means the component's own contract, per the alias above. This
        // factory needs IDataCollectionService and IConfigService, and both lead back to
        // telemetry, which is why the ConfigService and RobotClientAccessProvider factories hold
        // it through GetLazy.
        register.RegisterSingleton<ITelemetryService>(r => new TelemetryService(
            r.Get<ISemaHttpClientBuilder>(),
            r.Get<IDriverService>(),
            r.Get<IDomainParserService>(),
            r.Get<IConfigService>(),
            r.Get<ITaggedLoggerFactory>(),
            r.Get<IDataCollectionService>(),
            r.Get<IOperationModeService>()));
        #endregion
        #region ---- WindowsToastNotificationService
        // Has no dependencies; AutoUpdateManager is the only factory here that asks for it.
        register.RegisterSingleton<IWindowsToastNotificationService>(r => new WindowsToastNotificationService());
        #endregion

        // UserIdService receives the resolver itself rather than resolved services, so whatever it
        // fetches happens inside its own code and is not visible in this list, including any
        // dependency cycle through it.
        register.RegisterSingleton<IUserIdService>(r => new UserIdService(r));
        register.RegisterSingleton<IClipboardAIVersionCache>(r => new ClipboardAIVersionCache(r.Get<ITaggedLoggerFactory>()));
        // Registers the Recorder contract under its full name, because the bare name IWin32Service
        // in this file is aliased to the UIAutomationNext contract. WindowFactory, the coordinates
        // provider factory and WindowManager ask for this one by full name.
        register.RegisterSingleton<UiPath.Shared.Recorder.Services.Contracts.IWin32Service>(_ => new Win32Service());
        // Shared HTTP client builder for the component's own backend calls, combining the user id,
        // the HTTP client factory and the current operation context. Telemetry, data collection,
        // exceptions, newsfeed, feedback, auto update, the ribbon and the wizard all take it.
        register.RegisterSingleton<ISemaHttpClientBuilder>(r => new SemaHttpClientBuilder(
            r.Get<IUserIdService>(),
            r.Get<IHttpClientFactory>(),
            r.Get<IOperationContextService>()));
        register.RegisterSingleton<IExternalPackagesService>(_ => new ExternalPackagesService());
        register.RegisterSingleton<IClipboardService>(_ => new ClipboardService());
        register.RegisterSingleton<IActiveWindowDataService>(r => new ActiveWindowDataService(r.Get<IDriverService>()));
        register.RegisterSingleton<IDocumentIdentifierProvider>(_ => new DocumentIdentifierProvider());
        register.RegisterSingleton<IIndicateElementDataService>(r => new IndicateElementDataService(
            r.Get<IDriverService>(),
            r.Get<IScreenshotService>()));
        // Asks for the Semantic activities' ITelemetryService by its full name, so the alias does
        // not redirect it to the component's own telemetry contract.
        register.RegisterSingleton<IAccountConfigurationService>(r => new AccountConfigurationService(
            r.Get<IHttpClientBuilder>(),
            r.Get<UiPath.Semantic.Activities.Services.Contracts.ITelemetryService>()));
        register.RegisterSingleton<IWindowAttachService>(r => new WindowAttachService(r.Get<IDriverService>()));
        register.RegisterSingleton<IOperationContextService>(_ => new OperationContextService());
        register.RegisterSingleton<IOperationContextStrategyFactory>(_ => new OperationContextStrategyFactory());
        // Feeds ISemaHttpClientBuilder and is also taken directly by the schema matching client
        // and the service that DiagnosticsService builds on. Identity comes from
        // IUserIdentityProvider, registered near the end.
        register.RegisterSingleton<IHttpClientFactory>(r => new HttpClientFactory(
            r.Get<IUserIdentityProvider>(),
            r.Get<ISemanticServerLocatorService>()));
        register.RegisterSingleton<IUIAIntegrationContextService>(_ => new UIAIntegrationContextService());
        register.RegisterSingleton<ICommunicationChannelServerFactory>(_ => new CommunicationChannelServerFactory());
        // The integration request handler shares IUIAIntegrationContextService with the ribbon,
        // the consumption manager and the wizard, which all ask for the same registration.
        register.RegisterSingleton<IUIAIntegrationRequestHandlerService>(r => new UIAIntegrationRequestHandlerService(
            r.Get<IDriverService>(),
            r.Get<IWizardManager>(),
            r.Get<IWindowManager>(),
            r.Get<ITelemetryService>(),
            r.Get<IDispatcherService>(),
            r.Get<IUIAIntegrationContextService>(),
            r.Get<IDocumentUnderstandingProjectService>(),
            r.Get<ISemaHttpClientBuilder>(),
            r.Get<ICommunicationChannelServerFactory>(),
            r.Get<ITaggedLoggerFactory>()));
        register.RegisterSingleton<IUIAIntegrationClientService>(_ => new UIAIntegrationClientService());
        // Its only argument is IWindowsRegistryService, while telemetry, exceptions, persistence,
        // windows, updates and many other factories take it.
        register.RegisterSingleton<IOperationModeService>(r => new OperationModeService(
            r.Get<IWindowsRegistryService>()));
        register.RegisterSingleton<IUiPathDriverLocatorService>(r => new UiPathDriverLocatorService(
            r.Get<IFileSystemService>(), r.Get<ITaggedLoggerFactory>()));
        // SchemaProvider takes both this factory and ISchemaDetectionService itself.
        register.RegisterSingleton<ISchemaDetectionOperationFactory>(r => new SchemaDetectionOperationFactory(
            r.Get<ISchemaDetectionService>()));
        register.RegisterSingleton<IValidationDescriptorProviderFactory>(_ => new ValidationDescriptorProviderFactory());
        // Validation builds on the descriptor provider factory registered just above and the
        // driver extension installer; WizardManager is its only consumer here.
        register.RegisterSingleton<INodeValidationService>(r => new NodeValidationService(
            r.Get<IUISelectionService>(),
            r.Get<IDriverService>(),
            r.Get<IDriverExtensionInstallerService>(),
            r.Get<IValidationDescriptorProviderFactory>(),
            r.Get<IWindowService>(),
            r.Get<ITelemetryService>(),
            r.Get<IDispatcherService>(),
            r.Get<ITaggedLoggerFactory>()
        ));
        register.RegisterSingleton<IDetectionTypeProvider>(r => new DetectionTypeProvider(
                r.Get<IConfigService>(),
                r.Get<IPersistenceService>(),
                r.Get<IUserSettingsProvider>(),
                r.Get<IClassifierService>(),
                r.Get<ITelemetryService>()
            )
        );
        // Has no dependencies; the export service and the wizard both take it.
        register.RegisterSingleton<IExecutionHistoryProvider>(_ => new ExecutionHistoryProvider());
        register.RegisterSingleton<IExportProjectService>(r => new ExportProjectService(
                r.Get<IFileSystemService>(),
                r.Get<IExecutionHistoryProvider>(),
                r.Get<IConfigService>()
                )
            );
        // ExecutionManager, SettingsViewModelFactory and WizardManager take this manager, and it
        // in turn needs IWindowManager, so adding a Get of it to WindowManager's factory would
        // make the two need each other.
        register.RegisterSingleton<IUserConsumptionManager>(r => new UserConsumptionManager(
            r.Get<IUserConsumptionService>(),
            r.Get<IUserIdentityProvider>(),
            r.Get<IWindowManager>(),
            r.Get<IUserSettingsProvider>(),
            r.Get<IOperationConsumptionService>(),
            r.Get<ITelemetryService>(),
            r.Get<IUIAIntegrationContextService>(),
            r.Get<IWindowService>(),
            r.Get<IOperationModeService>(),
            r.Get<ITaggedLoggerFactory>()));
        // Window creation needs the exception service, DPI service and the Recorder Win32
        // contract; WindowManager and ApplicationInteractionProvider build on it.
        register.RegisterSingleton<IWindowFactory>(r => new WindowFactory(
            r.Get<IUserSettingsProvider>(),
            r.Get<IWindowPositionService>(),
            r.Get<IUiDpiService>(),
            r.Get<UiPath.Shared.Recorder.Services.Contracts.IWin32Service>(),
            r.Get<IExceptionService>()));
        register.RegisterSingleton<IUiCoordinatesProviderFactory>(r => new UiCoordinatesProviderFactory(
            r.Get<IUiDpiService>(), r.Get<UiPath.Shared.Recorder.Services.Contracts.IWin32Service>(), r.Get<IWindowPositionService>()));
        // The ribbon view model factory takes twenty-two services in constructor order, sharing
        // the wizard, execution manager, window manager and active window registrations with the
        // rest of the UI.
        register.RegisterSingleton<IRibbonViewModelFactory>(r => new RibbonViewModelFactory(
            r.Get<IWizardManager>(),
            r.Get<IExecutionManager>(),
            r.Get<IDriverService>(),
            r.Get<IDispatcherService>(),
            r.Get<ISchemaProvider>(),
            r.Get<IUserIdentityProvider>(),
            r.Get<ISemaHttpClientBuilder>(),
            r.Get<ITelemetryService>(),
            r.Get<IActiveWindowProvider>(),
            r.Get<ISchemaMatchingProvider>(),
            r.Get<IActiveWindowListenersProxy>(),
            r.Get<IFeedbackService>(),
            r.Get<IDiagnosticsService>(),
            r.Get<ITaggedLoggerFactory>(),
            r.Get<IApplicationIconProvider>(),
            r.Get<IShortcutsProvider>(),
            r.Get<IIndicatedDataService>(),
            r.Get<ITutorialManager>(),
            r.Get<IWindowManager>(),
            r.Get<IUserSettingsProvider>(),
            r.Get<ISchemaHistoryProvider>(),
            r.Get<IUIAIntegrationContextService>()));
        // Among its twenty-one arguments, settings reach sign-in through IOidcService and
        // IUserIdentityProvider and updates through IAutoUpdateManager.
        register.RegisterSingleton<ISettingsViewModelFactory>(r => new SettingsViewModelFactory(
            r.Get<IWizardManager>(),
            r.Get<IShortcutsProvider>(),
            r.Get<IWindowsRegistryService>(),
            r.Get<IWindowService>(),
            r.Get<ITelemetryService>(),
            r.Get<IUserIdentityProvider>(),
            r.Get<IUserIdService>(),
            r.Get<IClipboardService>(),
            r.Get<IOidcService>(),
            r.Get<IUserConsumptionManager>(),
            r.Get<IConfigService>(),
            r.Get<IUserSettingsProvider>(),
            r.Get<ITutorialManager>(),
            r.Get<IWindowManager>(),
            r.Get<IAutoUpdateManager>(),
            r.Get<IExceptionService>(),
            r.Get<IDocumentUnderstandingDiscoveryService>(),
            r.Get<IFeedbackService>(),
            r.Get<IDiagnosticsService>(),
            r.Get<IOperationModeService>(),
            r.Get<ITaggedLoggerFactory>()));
        register.RegisterSingleton<IWindowMessageHookFactory>(_ => new WindowMessageHookFactory());
        // WizardManager and the ribbon take this execution manager, while it takes IWindowManager
        // and IUserConsumptionManager but not the wizard, which keeps the wizard-to-execution link
        // one way.
        register.RegisterSingleton<IExecutionManager>(r => new ExecutionManager(
            r.Get<IExecuteSchemaService>(),
            r.Get<IBrowserDebuggerScopeFactory>(),
            r.Get<IExceptionService>(),
            r.Get<IWindowManager>(),
            r.Get<ISchemaProvider>(),
            r.Get<ISchemaMatchingProvider>(),
            r.Get<IDriverService>(),
            r.Get<IPersistenceService>(),
            r.Get<IScreenshotService>(),
            r.Get<ITelemetryService>(),
            r.Get<ISchemaMatchingRowsService>(),
            r.Get<IUserConsumptionManager>()));
        // Wraps NewsfeedService, which reads through ISemaHttpClientBuilder and
        // IPersistenceService; WizardManager takes this provider.
        register.RegisterSingleton<INewsfeedProvider>(r => new NewsfeedProvider(
            r.Get<IWindowManager>(),
            r.Get<IUserSettingsProvider>(),
            r.Get<INewsfeedService>(),
            r.Get<IExceptionService>()));
        // ExceptionService itself needs telemetry and the window service; WindowFactory,
        // ExecutionManager, NewsfeedProvider, settings and the wizard take it.
        register.RegisterSingleton<IExceptionService>(r => new ExceptionService(
            r.Get<ISemaHttpClientBuilder>(),
            r.Get<IWindowService>(),
            r.Get<ITelemetryService>(),
            r.Get<IOperationModeService>()));
        register.RegisterSingleton<ITutorialManager>(r => new TutorialManager(
            r.Get<IUserSettingsProvider>(),
            r.Get<IConfigService>(),
            r.Get<ITelemetryService>(),
            r.Get<IOperationModeService>()));
        // Takes both Win32 contracts: the bare name resolves, through the alias, to the
        // UIAutomationNext one, and the full name to the Recorder one registered near the top of
        // this method.
        register.RegisterSingleton<IWindowManager>(r => new WindowManager(
            r.Get<IWin32Service>(),
            r.Get<UiPath.Shared.Recorder.Services.Contracts.IWin32Service>(),
            r.Get<IWindowFactory>(),
            r.Get<IWindowService>(),
            r.Get<IDispatcherService>(),
            r.Get<IOperationModeService>()));
        // Shortcuts are built on IGlobalShortcutMonitorBuilder, which in turn uses
        // IWindowMessageHookFactory.
        register.RegisterSingleton<IShortcutsProvider>(r => new ShortcutsProvider(
            r.Get<IGlobalShortcutMonitorBuilder>(),
            r.Get<IWindowManager>(),
            r.Get<IUserSettingsProvider>()));
        // IConfigDataService is the component's own, per the alias, served by the
        // ConfigDataService registered further down.
        register.RegisterSingleton<IExtractDataService>(r => new ExtractDataService(
            r.Get<IUIAutomationService>(),
            r.Get<IConfigDataService>(),
            r.Get<IDriverApplicationService>(),
            r.Get<IDriverAsyncService>()));
        // WizardManager takes thirty-eight services positionally, so this list must follow its
        // constructor exactly. It depends on ExecutionManager, SchemaProvider and the consumption
        // manager, none of which ask for the wizard in return.
        register.RegisterSingleton<IWizardManager>(r => new WizardManager(
            r.Get<ISchemaProvider>(),
            r.Get<IExecutionManager>(),
            r.Get<INodeValidationService>(),
            r.Get<INewsfeedProvider>(),
            r.Get<IShortcutsProvider>(),
            r.Get<IWindowManager>(),
            r.Get<ISchemaMatchingProvider>(),
            r.Get<ITelemetryService>(),
            r.Get<IExceptionService>(),
            r.Get<ISemaHttpClientBuilder>(),
            r.Get<IIndicateElementService>(),
            r.Get<IDriverService>(),
            r.Get<IApplicationInteractionProvider>(),
            r.Get<IDispatcherService>(),
            r.Get<IActiveWindowProvider>(),
            r.Get<IActiveWindowDataService>(),
            r.Get<IConfigService>(),
            r.Get<IUserSettingsProvider>(),
            r.Get<IDetectionHighlightService>(),
            r.Get<IClipboardService>(),
            r.Get<IClipboardAIVersionCache>(),
            r.Get<IProcessService>(),
            r.Get<IUserIdService>(),
            r.Get<IExtractDataService>(),
            r.Get<IExportProjectService>(),
            r.Get<IExecutionHistoryProvider>(),
            r.Get<IDetectionTypeProvider>(),
            r.Get<IAutoUpdateManager>(),
            r.Get<IUserConsumptionManager>(),
            r.Get<IIndicatedDataService>(),
            r.Get<ISessionCacheService>(),
            r.Get<ISchemaDetectionService>(),
            r.Get<IDocumentIdentifierProvider>(),
            r.Get<IWindowsToastNotificationMonitorBuilder>(),
            r.Get<IUIAIntegrationContextService>(),
            r.Get<ISchemaHistoryProvider>(),
            r.Get<IWindowAttachService>(),
            r.Get<IOperationModeService>()));
        register.RegisterSingleton<ISchemaMatchingProvider>(r => new SchemaMatchingProvider(
            r.Get<IWindowManager>(),
            r.Get<IMatchingService>(),
            r.Get<IDispatcherService>()));
        // Receives the detection operation factory and ISchemaDetectionService directly, plus
        // persistence and an external schema loader.
        register.RegisterSingleton<ISchemaProvider>(r => new SchemaProvider(
            r.Get<IIndicatedDataService>(),
            r.Get<ISchemaDetectionOperationFactory>(),
            r.Get<IPersistenceService>(),
            r.Get<IExternalSchemaLoader>(),
            r.Get<ISchemaDetectionService>(),
            r.Get<ITelemetryService>()));
        register.RegisterSingleton<ISessionCacheService>(_ => new SessionCacheService());
        register.RegisterSingleton<IApplicationInteractionProvider>(r => new ApplicationInteractionProvider(r.Get<IWindowFactory>()));
        register.RegisterSingleton<IAppLocationProvider>(_ => new AppLocationProvider());
        // Telemetry is taken through GetLazy because TelemetryService takes IConfigService as a
        // constructor argument; with Get the two factories would each need the other before either
        // could be built.
        register.RegisterSingleton<IConfigService>(r => new ConfigService(
            r.GetLazy<ITelemetryService>(),
            r.Get<IFileSystemService>(),
            r.Get<IAppLocationProvider>()));
        register.RegisterSingleton<IConfigDataService>(r => new ConfigDataService(
            r.Get<IKeyGeneratorService>(), r.Get<IPersistenceService>()));
        // The window service is named in full, picking the UIAutomationNext design contract.
        register.RegisterSingleton<IDriverExtensionInstallerService>(r => new DriverExtensionInstallerService(
            r.Get<ITelemetryService>(),
            r.Get<UiPath.UIAutomationNext.Activities.Design.Services.Contracts.IWindowService>(),
            r.Get<IExternalPackagesService>(),
            r.Get<IOperationModeService>(),
            r.Get<ITaggedLoggerFactory>()
        ));
        // Holds the listeners proxy through GetLazy; the proxy's own factory resolves
        // IRobotClientAccessProvider when it runs.
        register.RegisterSingleton<IActiveWindowTriggerProvider>(r => new ActiveWindowTriggerProvider(
            r.Get<IEventMonitorFactory>(),
            r.Get<IDriverService>(),
            r.Get<IApplicationFilterService>(),
            r.Get<ITaggedLoggerFactory>(),
            r.Get<IConfigService>(),
            r.Get<IWin32Service>(),
            r.Get<ITelemetryService>(),
            r.GetLazy<IActiveWindowListenersProxy>()));
        // The proxy starts empty, and the robot client access provider is added as a listener only
        // when that resolved instance also implements IActiveWindowCoreListener; otherwise the
        // proxy is returned with no listener added here.
        register.RegisterSingleton<IActiveWindowListenersProxy>(r =>
        {
            var proxy = new ActiveWindowListenersProxy();
            if (r.Get<IRobotClientAccessProvider>() is IActiveWindowCoreListener robotClientProvider)
            {
                proxy.RegisterListener(robotClientProvider);
            }

            return proxy;
        });
        // Joins the trigger provider with node limitations and active window data; the ribbon and
        // the wizard take it.
        register.RegisterSingleton<IActiveWindowProvider>(r => new ActiveWindowProvider(
            r.Get<IWindowManager>(),
            r.Get<IApplicationInteractionProvider>(),
            r.Get<IDriverService>(),
            r.Get<IDispatcherService>(),
            r.Get<IConfigService>(),
            r.Get<IActiveWindowTriggerProvider>(),
            r.Get<ITaggedLoggerFactory>(),
            r.Get<INodeLimitationsService>(),
            r.Get<IActiveWindowDataService>()));
        // NodeInfoService combines the driver with URL filter, PDF viewer and file system
        // services; NodeLimitationsService builds on it with configuration and a screenshot node
        // provider, and ActiveWindowProvider takes the result.
        register.RegisterSingleton<INodeInfoService>(r => new NodeInfoService(r.Get<IDriverService>(), r.Get<IUrlFilterService>(), r.Get<IPdfViewerService>(), r.Get<IFileSystemService>()));
        register.RegisterSingleton<INodeLimitationsService>(r => new NodeLimitationsService(
            r.Get<IConfigService>(),
            r.Get<INodeInfoService>(),
            r.Get<IApplicationScreenshotNodeProvider>()));
        // Persistence depends on IConfigService and operation mode; user settings, schema and
        // history providers, newsfeed and ConfigDataService read through it, and OidcService holds
        // it only through GetLazy.
        register.RegisterSingleton<IPersistenceService>(r => new PersistenceService(
            r.Get<IFileSystemService>(),
            r.Get<IServiceDependenciesVersionService>(),
            r.Get<IApplicationIdentifierProvider>(),
            r.Get<IConfigService>(),
            r.Get<IOperationModeService>()));
        // Highlight and indication share the selection builder, UI selection service and the
        // aliased Win32 contract; indication adds the element data service registered near the
        // top.
        register.RegisterSingleton<IDetectionHighlightService>(r => new DetectionHighlightService(
            r.Get<ISelectionBuilder>(),
            r.Get<IDispatcherService>(),
            r.Get<IConfigService>(),
            r.Get<IUISelectionService>(),
            r.Get<IWin32Service>(),
            r.Get<ITelemetryService>()));
        register.RegisterSingleton<IIndicateElementService>(r => new IndicateElementService(
            r.Get<IUISelectionService>(),
            r.Get<IDispatcherService>(),
            r.Get<ISelectionBuilder>(),
            r.Get<ITelemetryService>(),
            r.Get<IIndicateElementDataService>(),
            r.Get<IWin32Service>()));
        register.RegisterSingleton<IMouseEventHookMonitorBuilder>(r => new MouseEventHookMonitorBuilder(r.Get<IWin32Service>()));
        // The shortcut and clipboard monitor builders both take IWindowMessageHookFactory along
        // with the aliased Win32 contract.
        register.RegisterSingleton<IGlobalShortcutMonitorBuilder>(r => new GlobalShortcutMonitorBuilder(
            r.Get<IWin32Service>(),
            r.Get<IWindowMessageHookFactory>(),
            r.Get<ITaggedLoggerFactory>()));
        register.RegisterSingleton<IClipboardMonitorBuilder>(r => new ClipboardMonitorBuilder(
            r.Get<IWin32Service>(),
            r.Get<IClipboardService>(),
            r.Get<IWindowMessageHookFactory>(),
            r.Get<ITaggedLoggerFactory>()));
        register.RegisterSingleton<INewsfeedService>(r => new NewsfeedService(
            r.Get<ISemaHttpClientBuilder>(),
            r.Get<IPersistenceService>()));
        register.RegisterSingleton<IFeedbackService>(r => new FeedbackService(
            r.Get<ISemaHttpClientBuilder>()));
        register.RegisterSingleton<IJiraService>(r => new JiraService(
            r.Get<IHttpClientFactory>(),
            r.Get<IAccessProviderService>()));
        // Diagnostics combine the service registered just above with identity, the file system and
        // the window builder; data collection, the ribbon and settings take it.
        register.RegisterSingleton<IDiagnosticsService>(r => new DiagnosticsService(
            r.Get<IJiraService>(),
            r.Get<IUserIdentityProvider>(),
            r.Get<IFileSystemService>(),
            r.Get<IWindowBuilderService>()));
        register.RegisterSingleton<IWindowsToastNotificationMonitorBuilder>(_ => new WindowsToastNotificationMonitorBuilder());
        register.RegisterSingleton<IExecutionDataCollectionService>(r => new ExecutionDataCollectionService(
            r.Get<IConfigService>(),
            r.Get<IScreenshotService>(),
            r.Get<IDriverService>(),
            r.Get<ITelemetryService>()));
        register.RegisterSingleton<UiPath.UIAutomationNext.Activities.Design.Services.Contracts.IWindowPositionService>(_ => new UiPath.UIAutomationNext.Activities.Design.Services.WindowPositionService());
        register.RegisterSingleton<IGoogleSheetsUserConsentService>(r => new GoogleSheetsUserConsentService(
            r.Get<IWindowManager>(),
            r.Get<IDispatcherService>()));
        // The history provider receives a fixed integer as its last argument rather than a value
        // from configuration, so changing it means editing this line.
        register.RegisterSingleton<ISchemaHistoryProvider>(r => new SchemaHistoryProvider(
            r.Get<IPersistenceService>(),
            r.Get<IApplicationIconProvider>(),
            r.Get<ITaggedLoggerFactory>(),
            r.Get<IFileSystemService>(),
            r.Get<ITelemetryService>(),
            10));
        register.RegisterSingleton<IUIAutomationService>(_ => new UIAutomationService());
        register.RegisterSingleton<IUserSettingsProvider>(r => new UserSettingsProvider(
            r.Get<IPersistenceService>()));
        // Registered under the Semantic activities' full contract name, which is the contract
        // UserIdentityProvider asks for just below.
        register.RegisterSingleton<UiPath.Semantic.Activities.Services.Contracts.IUIAIntegrationAccessProvider>(r => new UIAIntegrationAccessProvider(r.Get<IUIAIntegrationClientService>(), r.Get<IOperationModeService>(), r.Get<ITaggedLoggerFactory>()));
        // Telemetry is taken through GetLazy: telemetry reaches IUserIdentityProvider through
        // ISemaHttpClientBuilder and IDataCollectionService, and IUserIdentityProvider takes this
        // provider, so a plain Get would close a loop.
        register.RegisterSingleton<IRobotClientAccessProvider>(r => new RobotClientAccessProvider(r.Get<IExternalPackagesService>(), r.GetLazy<ITelemetryService>()));
        // Identity is drawn from three sources: the integration access provider, OIDC sign-in and
        // the robot client provider.
        register.RegisterSingleton<IUserIdentityProvider>(r => new UserIdentityProvider(
            r.Get<IUIAIntegrationAccessProvider>(),
            r.Get<IOidcService>(),
            r.Get<IRobotClientAccessProvider>(),
            r.Get<ITaggedLoggerFactory>()));
        // Takes the server configuration service through GetLazy; OidcService below combines this
        // factory with the registry and holds persistence through GetLazy as well.
        register.RegisterSingleton<ISemaOidcClientFactory>(r => new SemaOidcClientFactory(
            r.Get<IDriverBrowserService>(),
            r.Get<IDriverAsyncService>(),
            r.Get<ITaggedLoggerFactory>(),
            r.GetLazy<IServerConfigurationService>(),
            r.Get<IExternalPackagesService>()));
        register.RegisterSingleton<IOidcService>(r => new OidcService(
            r.Get<IWindowsRegistryService>(),
            r.Get<ISemaOidcClientFactory>(),
            r.Get<ITaggedLoggerFactory>(),
            r.GetLazy<IPersistenceService>()));
        register.RegisterSingleton<IApplicationNameProvider>(_ => new SemaApplicationNameProvider());
        register.RegisterSingleton<IFeaturesService>(r => new SemaFeaturesService(
            r.Get<IStudioService>(),
            r.Get<IWebViewService>(),
            r.Get<IUserSettingsService>(),
            r.Get<IEnvironmentService>()));
        // Auto update combines HTTP, file system, process and toast notification services with the
        // window manager; settings and the wizard take it.
        register.RegisterSingleton<IAutoUpdateManager>(r => new AutoUpdateManager(
            r.Get<ISemaHttpClientBuilder>(),
            r.Get<IFileSystemService>(),
            r.Get<ITelemetryService>(),
            r.Get<IProcessService>(),
            r.Get<IUserSettingsProvider>(),
            r.Get<IWindowManager>(),
            r.Get<IWindowsToastNotificationService>(),
            r.Get<IOperationModeService>(),
            r.Get<ITaggedLoggerFactory>()));
        register.RegisterSingleton<IApplicationActionsService>(r => new ApplicationActionsService(
            r.Get<IActiveWindowTriggerProvider>(),
            r.Get<IMouseEventHookMonitorBuilder>()));
        register.RegisterSingleton<IMessageBoxService>(_ => new ClipboardAIMessageBoxService());
        // Talks through IHttpClientFactory directly rather than through ISemaHttpClientBuilder,
        // and reads persistence.
        register.RegisterSingleton<IServerSchemaMatchingClient>(r => new LLMServerSchemaMatchingClient(
            r.Get<IHttpClientFactory>(),
            r.Get<IPersistenceService>()));
        register.RegisterSingleton<IMenuDropAlignmentService>(_ => new MenuDropAlignmentService());
        // No separate implementation: this factory returns whatever the ITelemetryService
        // registration resolves to, so both contracts are served by TelemetryService rather than
        // by two instances.
        register.RegisterSingleton<ISemanticTelemetryService>(r => r.Get<ITelemetryService>());
        #endregion
    }
}
