/*
 * Runs the app's startup wiring once. It points the app and working directory at the install
 * folder, builds one shared initializer context from the app instance and command line, then
 * resolves each service and initializes it in a fixed sequence. Several steps branch on whether
 * the command line selected integrated mode. Most services are optional and are skipped when
 * resolution returns null or when they do not implement the initializer interface. IsInitialized
 * is raised only after every step completes, and DisposeServices relies on that flag to tear down
 * a fixed subset of services.
 */
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Auth;
using UiPath.ClipboardAI.Services.CommandLine;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Services;

namespace UiPath.ClipboardAI;

[ExcludeFromCodeCoverage]
internal static class AppServicesInitialize
{
    /// <summary>
    /// Becomes true only at the very end of InitializeAsync, so a startup that throws or is still
    /// awaiting leaves it false and DisposeServices does nothing.
    /// </summary>
    public static bool IsInitialized { get; private set; }

    public static async Task InitializeAsync(ISingleInstanceApp app, IServiceResolver serviceResolver, ICommandLineManager commandLineManager)
    {
        AppSettings.SetAppDirectory(AppContext.BaseDirectory);
        // Setting the current directory right after recording the base directory makes relative
        // paths used by later initializers resolve against the app folder rather than the launch
        // folder.
        Environment.CurrentDirectory = AppSettings.GetAppDirectory();

        var serviceInitializerContext = new ServiceInitializerContext
        {
            App = app,
            CommandLine = commandLineManager,
        };
        var isIntegratedMode = commandLineManager.Data.OperationMode == OperationMode.Integrated;

        serviceResolver.Get<IMenuDropAlignmentService>().SetRightMenuDropAlignment();

        (serviceResolver.Get<IOperationModeService>() as IServiceInitializer)?.Initialize(serviceInitializerContext);

        var userIdService = serviceResolver.Get<IUserIdService>();
        if (userIdService is not null)
            await userIdService.InitializeAsync();

        // Consumer falls back to "CLIPBOARD-AI" in standalone mode or when the integrated consumer
        // is blank, e.g. integrated with "  " still yields "CLIPBOARD-AI". The session id is the
        // caller's if supplied, else a fresh GUID per launch.
        var consumer = isIntegratedMode && !string.IsNullOrWhiteSpace(commandLineManager.Data.IntegratedConsumer)
            ? commandLineManager.Data.IntegratedConsumer
            : "CLIPBOARD-AI";
        var operationContextParameters = new OperationContextParameters
        {
            Consumer = consumer,
            SessionId = commandLineManager.Data.IntegratedSessionId ?? Guid.NewGuid().ToString(),
        };
        // The same parameters object feeds both the synchronous operation-context strategy and the
        // Sema HTTP client builder, so both see one consumer and session id.
        var strategyFactory = serviceResolver.Get<IOperationContextStrategyFactory>();
        var strategy = strategyFactory.CreateSyncStrategy(operationContextParameters);
        serviceResolver.Get<IOperationContextService>().Initialize(strategy);

        serviceResolver.Get<ISemaHttpClientBuilder>()?.Initialize(operationContextParameters);

        if (serviceResolver.Get<IUIAIntegrationClientService>() is IServiceInitializer integrationClientServiceInit)
            integrationClientServiceInit.Initialize(serviceInitializerContext);

        var accessProvider = serviceResolver.Get<IAccessProviderService>();
        // The access provider is wired to the integration client's provider only in integrated
        // mode; in standalone mode it is not initialized here.
        if (accessProvider is not null && isIntegratedMode)
            accessProvider.Initialize(serviceResolver.Get<IUIAIntegrationAccessProvider>() as UiPath.UIAutomationNext.Extensions.IAccessProvider);

        var serverLocator = serviceResolver.Get<ISemanticServerLocatorService>();
        if (serverLocator is not null && isIntegratedMode)
            serverLocator.EnableIntegratedMode();

        var serverConfiguration = serviceResolver.Get<IServerConfigurationService>();
        // Initialize receives the mode before LoadAsync runs, so loading happens with the mode
        // already set.
        if (serverConfiguration is not null)
        {
            serverConfiguration.Initialize(isIntegratedMode);
            await serverConfiguration.LoadAsync();
        }

        if (serviceResolver.Get<IUserSettingsProvider>() is IServiceInitializerAsync userSettings)
            await userSettings.InitializeAsync(serviceInitializerContext);

        var externalPackagesService = serviceResolver.Get<IExternalPackagesService>();
        if (externalPackagesService is not null)
        {
            // Integrated mode limits packages to the assemblies named on the command line; any
            // other mode enables every package.
            if (commandLineManager.Data.OperationMode == OperationMode.Integrated)
                externalPackagesService.Initialize(commandLineManager.Data.IntegratedAssemblies);
            else
                externalPackagesService.EnableAll();
        }

        (serviceResolver.Get<IWindowManager>() as IServiceInitializer)?.Initialize(serviceInitializerContext);
        (serviceResolver.Get<IWizardManager>() as IServiceInitializer)?.Initialize(serviceInitializerContext);
        (serviceResolver.Get<IExecutionManager>() as IServiceInitializer)?.Initialize(serviceInitializerContext);
        (serviceResolver.Get<ISchemaProvider>() as IServiceInitializer)?.Initialize(serviceInitializerContext);
        serviceResolver.Get<IAutoUpdateManager>()?.Initialize(serviceInitializerContext);

        // OIDC is initialized only when not in integrated mode.
        if (serviceResolver.Get<IOidcService>() is IServiceInitializer oidcService && !isIntegratedMode)
            oidcService.Initialize(serviceInitializerContext);

        var projectService = serviceResolver.Get<IProjectService>();
        if (projectService is not null)
        {
            // The project service is initialized only when persistence also resolves, taking the
            // persistence folder path as its argument.
            var persistenceService = serviceResolver.Get<IPersistenceService>();
            if (persistenceService is not null)
                projectService.Initialize(persistenceService.GetFolderPath());
        }

        serviceResolver.Get<ITutorialManager>()?.Initialize(serviceInitializerContext);

        var activeWindowTriggerProvider = serviceResolver.Get<IActiveWindowTriggerProvider>();
        if (activeWindowTriggerProvider is not null)
            activeWindowTriggerProvider.Initialize();

        serviceResolver.Get<ISynchronizationContextService>().Initialize();

        (serviceResolver.Get<IUIAIntegrationRequestHandlerService>() as IServiceInitializer)?.Initialize(serviceInitializerContext);

        // A document understanding project is selected only when the command line supplies a
        // non-blank id and the service resolves.
        if (!string.IsNullOrWhiteSpace(commandLineManager.Data.DUProjectId))
        {
            var duProjectService = serviceResolver.Get<IDocumentUnderstandingProjectService>();
            if (duProjectService is not null)
                duProjectService.SetProject(commandLineManager.Data.DUProjectId);
        }

        IsInitialized = true;
    }

    /// <summary>
    /// Disposes only those of the five listed services that implement IDisposable; other services
    /// resolved during startup are not disposed here.
    /// </summary>
    public static void DisposeServices(IServiceResolver serviceResolver)
    {
        if (!IsInitialized)
            return;

        if (serviceResolver.Get<IShortcutsProvider>() is IDisposable shortcutsProvider)
            shortcutsProvider.Dispose();

        if (serviceResolver.Get<IWizardManager>() is IDisposable wizardManager)
            wizardManager.Dispose();

        if (serviceResolver.Get<IActiveWindowTriggerProvider>() is IDisposable activeWindowTriggerProvider)
            activeWindowTriggerProvider.Dispose();

        if (serviceResolver.Get<IUIAIntegrationRequestHandlerService>() is IDisposable uiaIntegrationRequestHandlerService)
            uiaIntegrationRequestHandlerService.Dispose();

        if (serviceResolver.Get<IDataCollectionService>() is IDisposable dataCollectionService)
            dataCollectionService.Dispose();
    }
}
