/*
 * Builds the service graph for the semantic activities by binding each service interface to a
 * factory lambda on an IServiceRegister. Every factory receives the resolver r and pulls its
 * constructor arguments through r.Get, so a service is built from whatever the register holds when
 * that factory runs. Several factories ask for services bound further down, such as IConfigService
 * or IGPTService. Register binds the interface-keyed services, then calls
 * RegisterExecutionStrategies and RegisterTableExecutionStrategies, which bind strategy classes
 * under their own concrete types. Some interfaces requested here, such as IDriverService or
 * ITaggedLoggerFactory, are bound outside this class and must already be available from the
 * register.
 */
using UiPath.Semantic.Activities.Contracts.Services;
using UiPath.Semantic.Activities.Contracts.Wingman;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Executor;
using UiPath.Semantic.Activities.Execution.Services;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Execution.Strategies;
using UiPath.Semantic.Activities.Execution.Strategies.Table;
using UiPath.Semantic.Activities.Frameworks.SAP.Execution;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Configuration
{
    /// <summary>
    /// Holds no state of its own; its only job is to fill a register that the caller supplies.
    /// </summary>
    internal static class ServiceRegistry
    {
        /// <summary>
        /// Nothing is constructed while this method runs, because every binding is a lambda.
        /// Bindings can therefore come before or after their dependencies: IDOMAutoRecoveryService
        /// asks for IDOMExtractorService, which is bound a few lines below it. The method ends by
        /// handing strategy bindings to the two private helpers.
        /// </summary>
        public static void Register(IServiceRegister register)
        {
            // Returns the existing OSCultureInfo.Instance instead of a new object.
            // DOMDateTimeService receives it further down, so date handling follows that shared
            // culture object.
            register.RegisterSingleton<IOSCultureInfo>(r => OSCultureInfo.Instance);
            // This NoImpl extension service is what BrowserDebuggerScopeFactory receives as its
            // third argument.
            register.RegisterSingleton<IDriverExtensionService>(_ => new DriverExtensionServiceNoImpl());
            // DOMExtractorService, ComputerVisionService and ExecutionService all take this one
            // debugger scope factory.
            register.RegisterSingleton<IBrowserDebuggerScopeFactory>(r => new BrowserDebuggerScopeFactory(
                r.Get<IDriverBrowserService>(),
                r.Get<IDriverService>(),
                r.Get<IDriverExtensionService>()
            ));

            // ExecuteSchemaWithDriverService consumes this factory as its last constructor
            // argument.
            register.RegisterSingleton<IBrowserDialogDetectorScopeFactory>(r => new BrowserDialogDetectorScopeFactory(
                r.Get<IEventMonitorFactory>(),
                r.Get<ITelemetryService>(),
                r.Get<ITaggedLoggerFactory>()
                ));

            // Telemetry here goes to whatever ITelemetryService resolves to, which this method
            // binds to TelemetryServiceNoImpl.
            register.RegisterSingleton<IExternalSchemaLoader>(r => new ExternalSchemaLoader(
                r.Get<IFileSystemService>(),
                r.Get<ITelemetryService>()
            ));

            // Depends on IGPTService, whose binding comes much later in this method. This works
            // only because the lookup happens inside the lambda, not at registration time.
            register.RegisterSingleton<ISemanticActivityActionService>(r => new SemanticActivityActionService(
                r.Get<IGPTService>()
            ));

            // HttpClientBuilder, bound next, takes this locator as its fourth argument.
            register.RegisterSingleton<ISemanticServerLocatorService>(r => new SemanticServerLocatorService(
                r.Get<IAccessProviderService>(),
                r.Get<IConfigService>()
            ));

            // This is the central HTTP dependency: most server-backed services below, from
            // ValueTransformationService to ComputerVisionService, take this builder rather than a
            // client of their own. Some of its inputs come from later bindings. IConfigService
            // maps to ActivitiesConfigService.Instance. IUserIdentityProvider maps to
            // RuntimeUserIdentityProvider, which wraps IActivitiesAccessProviderService, which in
            // turn wraps IAccessProviderService.
            register.RegisterSingleton<IHttpClientBuilder>(r => new HttpClientBuilder(
                r.Get<IUserIdService>(),
                r.Get<IConfigService>(),
                r.Get<IUserIdentityProvider>(),
                r.Get<ISemanticServerLocatorService>()
            ));

            // SchemaMatchingService and MatchingService both receive this transformation service,
            // so value transformation behaves the same in both matching paths.
            register.RegisterSingleton<IValueTransformationService>(r => new ValueTransformationService(
                clientBuilder: r.Get<IHttpClientBuilder>(),
                telemetryService: r.Get<ITelemetryService>()
            ));

            // Uses the same builder and telemetry pair as ValueTransformationService and
            // OperationConsumptionService.
            register.RegisterSingleton<IUserConsumptionService>(r => new UserConsumptionService(
                clientBuilder: r.Get<IHttpClientBuilder>(),
                telemetryService: r.Get<ITelemetryService>()
            ));

            register.RegisterSingleton<ISemanticGroupHighlightService>(r => new SemanticGroupHighlightService(
                r.Get<IDriverService>()
            ));

            register.RegisterSingleton<IOperationConsumptionService>(r => new OperationConsumptionService(
                r.Get<IHttpClientBuilder>(),
                r.Get<ITelemetryService>()
            ));

            // Built from IDriverAsyncService and IEmbeddedResourceService. CV extraction, DOM
            // extraction, radio-group detection, execution interaction and most strategies share
            // this script runner.
            register.RegisterSingleton<ISemaJsRunnerService>(r => new SemaJsRunnerService(
                r.Get<IDriverAsyncService>(),
                r.Get<IEmbeddedResourceService>()
            ));

            register.RegisterSingleton<IDOMRelationsService>(r => new DOMRelationsService(
                r.Get<IHttpClientBuilder>(),
                r.Get<ITelemetryService>()
            ));

            // Gathers the PDF, image, computer vision, file, screenshot, config and driver
            // services. Document understanding, question answering, Textract, GPT and classifier
            // services all take it. The IPdfService it gets may be PdfServiceNoImpl, depending on
            // PdfServiceLibrary.IsEnabled.
            register.RegisterSingleton<IIndicatedDataService>(r => new IndicatedDataService(
                r.Get<IPdfService>(),
                r.Get<IImageService>(),
                r.Get<IComputerVisionService>(),
                r.Get<IFileSystemService>(),
                r.Get<IScreenshotService>(),
                r.Get<IConfigService>(),
                r.Get<IDriverService>()
            ));

            // Also reads IUserSettingsProvider, which is bound outside this method.
            register.RegisterSingleton<IDocumentUnderstandingService>(r => new DocumentUnderstandingService(
                r.Get<IHttpClientBuilder>(),
                r.Get<IIndicatedDataService>(),
                r.Get<IUserSettingsProvider>()
            ));

            // The settings list a document understanding server's projects and extractors through this client.
            register.RegisterSingleton<IDocumentUnderstandingDiscoveryService>(_ => new DocumentUnderstandingDiscoveryService(HttpClientUtils.CreateHttpClient()));

            // Pairs the HTTP builder with IIndicatedDataService, like DocumentUnderstandingService
            // but without user settings.
            register.RegisterSingleton<IQuestionAnswerService>(r => new QuestionAnswerService(
                r.Get<IHttpClientBuilder>(),
                r.Get<IIndicatedDataService>()
            ));

            register.RegisterSingleton<IGoogleCloudService>(r => new GoogleCloudService(
                r.Get<IHttpClientBuilder>()
            ));

            register.RegisterSingleton<IAmazonTextractService>(r => new AmazonTextractService(
                r.Get<IHttpClientBuilder>(),
                r.Get<IIndicatedDataService>(),
                r.Get<ITaggedLoggerFactory>()
                ));

            // IServerConfigurationService is bound further down to ServerConfigurationService,
            // which runs over the shared HTTP builder. IUiHighlightService comes from outside this
            // method.
            register.RegisterSingleton<IPdfViewerService>(r => new PdfViewerService(
                r.Get<IDriverService>(),
                r.Get<IDriverAsyncService>(),
                r.Get<IPdfService>(),
                r.Get<IFileSystemService>(),
                r.Get<ITaggedLoggerFactory>(),
                r.Get<IServerConfigurationService>(),
                r.Get<ITelemetryService>(),
                r.Get<IConfigService>(),
                r.Get<IUiHighlightService>()
            ));

            // SemanticActivityActionService and SchemaDetectionService consume this service.
            // Because its factory asks for IIndicatedDataService, resolving it also pulls in the
            // PDF, vision and screenshot services behind that one.
            register.RegisterSingleton<IGPTService>(r => new GPTService(
                r.Get<IDriverAsyncService>(),
                r.Get<IConfigService>(),
                r.Get<IIndicatedDataService>(),
                r.Get<IHttpClientBuilder>(),
                r.Get<ITelemetryService>()
            ));

            // IRadioButtonGroupDetectionService is bound further down. SchemaDetectionService and
            // VisionSelectItemStrategy consume this extractor.
            register.RegisterSingleton<ICVExtractorService>(r => new CVExtractorService(
                r.Get<IComputerVisionService>(),
                r.Get<IDriverService>(),
                r.Get<IDriverAsyncService>(),
                r.Get<IConfigService>(),
                r.Get<ISemaJsRunnerService>(),
                r.Get<ITaggedLoggerFactory>(),
                r.Get<IRadioButtonGroupDetectionService>()
            ));

            // DOMExtractorRadioService and DOMDateGroupService both receive this single
            // auto-anchor binding.
            register.RegisterSingleton<IDOMGroupAutoAnchor>(_ => new DOMGroupAutoAnchor());
            register.RegisterSingleton<IDOMExtractorRadioService>(r => new DOMExtractorRadioService(
                r.Get<IDOMGroupAutoAnchor>()
            ));
            // Parameterless services like this one and the next need nothing from the resolver, so
            // their lambdas ignore it.
            register.RegisterSingleton<IDOMGeometricAutoAnchor>(_ => new DOMGeometricAutoAnchor());
            register.RegisterSingleton<IDOMExtractorValueService>(_ => new DOMExtractorValueService());
            register.RegisterSingleton<IDOMDateTimeService>(r => new DOMDateTimeService(r.Get<IOSCultureInfo>()));
            register.RegisterSingleton<IDOMClickPointInfoService>(r => new DOMClickPointInfoService(r.Get<IDriverService>(), r.Get<ITaggedLoggerFactory>()));
            // Needs IDOMExtractorService, which is bound a few lines below.
            // ExecuteSchemaWithDriverService takes this recovery service.
            register.RegisterSingleton<IDOMAutoRecoveryService>(r => new DOMAutoRecoveryService(
                r.Get<IDOMExtractorService>(),
                r.Get<ITaggedLoggerFactory>()));

            // IDataExtractionService is bound outside this method and must be available when this
            // factory runs.
            register.RegisterSingleton<IDOMTableExtractionService>(r => new DOMTableExtractionService(
                r.Get<IDataExtractionService>(),
                r.Get<ITelemetryService>(),
                r.Get<ITaggedLoggerFactory>()
            ));
            // Combines the shared group anchor with DOMDateTimeService. As a result, date grouping
            // and DOMExtractorService see the same culture-based date service.
            register.RegisterSingleton<IDOMDateGroupService>(r => new DOMDateGroupService(
                r.Get<IDOMGroupAutoAnchor>(),
                r.Get<IDOMDateTimeService>()
            ));
            register.RegisterSingleton<IDOMExtractorFrameworkService>(r => new DOMExtractorFrameworkService(
                r.Get<IDriverService>(),
                r.Get<IServerConfigurationService>(),
                r.Get<ITaggedLoggerFactory>()
            ));

            // This is the widest binding: its twenty constructor arguments gather the DOM
            // sub-services above together with driver, PDF, vision, drawing and application-config
            // services. DOMAutoRecoveryService, SchemaDetectionService, ExtractorService and three
            // table strategy classes receive this one extractor.
            register.RegisterSingleton<IDOMExtractorService>(r => new DOMExtractorService(
                r.Get<IDriverService>(),
                r.Get<IDriverAsyncService>(),
                r.Get<IPersistenceService>(),
                r.Get<IPdfService>(),
                r.Get<ITaggedLoggerFactory>(),
                r.Get<ISemaJsRunnerService>(),
                r.Get<IDOMRelationsService>(),
                r.Get<IComputerVisionService>(),
                r.Get<IDOMExtractorRadioService>(),
                r.Get<IDOMExtractorValueService>(),
                r.Get<IServerConfigurationService>(),
                r.Get<IDOMDateGroupService>(),
                r.Get<IDOMGeometricAutoAnchor>(),
                r.Get<IDOMDateTimeService>(),
                r.Get<IDOMExtractorFrameworkService>(),
                r.Get<IDOMTableExtractionService>(),
                r.Get<IDOMClickPointInfoService>(),
                r.Get<IBrowserDebuggerScopeFactory>(),
                r.Get<IApplicationConfigProvider>(),
                r.Get<IImageDrawingService>()
            ));

            // Built from IDomainParserService and IConfigService. DOMExtractorService takes it
            // even though this binding comes after that service.
            register.RegisterSingleton<IApplicationConfigProvider>(r => new ApplicationConfigProvider(
                r.Get<IDomainParserService>(),
                r.Get<IConfigService>()
            ));

            // Holds IValueTransformationService itself. MatchingService below receives both this
            // service and that same transformation service.
            register.RegisterSingleton<ISchemaMatchingService>(r => new SchemaMatchingService(
                r.Get<IHttpClientBuilder>(),
                r.Get<IPersistenceService>(),
                r.Get<ITaggedLoggerFactory>(),
                r.Get<IValueTransformationService>()
            ));

            // Fans in seven extraction back ends: DOM, computer vision, PDF, document
            // understanding, question answering, GPT and Textract. The PDF one may be
            // PdfServiceNoImpl.
            register.RegisterSingleton<ISchemaDetectionService>(r => new SchemaDetectionService(
                r.Get<IDOMExtractorService>(),
                r.Get<ICVExtractorService>(),
                r.Get<IPdfService>(),
                r.Get<IDocumentUnderstandingService>(),
                r.Get<IQuestionAnswerService>(),
                r.Get<IGPTService>(),
                r.Get<IAmazonTextractService>()
            ));

            register.RegisterSingleton<IApplicationIconProvider>(r => new ApplicationIconProvider(
                r.Get<IDriverService>(),
                r.Get<IDriverApplicationService>()
            ));

            register.RegisterSingleton<IMatchingService>(r => new MatchingService(
                r.Get<ISchemaMatchingService>(),
                r.Get<IValueTransformationService>()
            ));

            // Feeds TextItemMatchingService. That service is used in turn by PdfService,
            // ExecutionActionService and several select-item and radio strategies.
            register.RegisterSingleton<IValueMatchingService>(r => new ValueMatchingService(
                r.Get<IHttpClientBuilder>(),
                r.Get<IPersistenceService>(),
                r.Get<ITaggedLoggerFactory>()
            ));

            // Unlike most services here, it takes an ITaggedLogger rather than
            // ITaggedLoggerFactory, so the register must supply that logger directly.
            register.RegisterSingleton<ITextItemMatchingService>(r => new TextItemMatchingService(
                r.Get<IValueMatchingService>(),
                r.Get<ITaggedLogger>()
            ));

            // The resolver itself is passed in as the first argument so the service can look up
            // further services at run time, for example strategy singletons registered by type in
            // RegisterExecutionStrategies.
            // A host's paste runs through these: the rows of a matching, and the driver's execution of it.
            register.RegisterSingleton<ISchemaMatchingRowsService>(_ => new SchemaMatchingRowsService());
            // This is a thin layer whose only dependency is IExecuteSchemaWithDriverService, bound
            // next.
            register.RegisterSingleton<IExecuteSchemaService>(r => new ExecuteSchemaService(
                r.Get<IExecuteSchemaWithDriverService>()
            ));

            // IExecuteSchemaService and ExecutionService both reach execution through this one
            // service. It combines the form-field executor, the table executor, auto-recovery,
            // execution interaction and the dialog-detector scope factory.
            register.RegisterSingleton<IExecuteSchemaWithDriverService>(r => new ExecuteSchemaWithDriverService(
                r,
                r.Get<IFormFieldExecutor>(),
                r.Get<ITableExecutor>(),
                r.Get<IDriverService>(),
                r.Get<IActivityActionService>(),
                r.Get<IDOMAutoRecoveryService>(),
                r.Get<IConfigService>(),
                r.Get<IPersistenceService>(),
                r.Get<IApplicationIdentifierProvider>(),
                r.Get<IExecutionInteractionService>(),
                r.Get<ITelemetryService>(),
                r.Get<ITaggedLoggerFactory>(),
                r.Get<IBrowserDialogDetectorScopeFactory>()
            ));

            // Bound after CVExtractorService, which consumes it.
            register.RegisterSingleton<IRadioButtonGroupDetectionService>(r => new RadioButtonGroupDetectionService(
                r.Get<IDriverAsyncService>(),
                r.Get<IDriverService>(),
                r.Get<ISemaJsRunnerService>(),
                r.Get<ITaggedLoggerFactory>()
            ));

            register.RegisterSingleton<IApplicationIdentifierProvider>(_ => new ApplicationIdentifierProvider());

            // Within this method, only ScreenshotService uses this provider.
            register.RegisterSingleton<IApplicationScreenshotNodeProvider>(r => new ApplicationScreenshotNodeProvider(
                r.Get<IDriverService>(),
                r.Get<IServerConfigurationService>(),
                r.Get<ITelemetryService>()
            ));

            // IndicatedDataService, ComputerVisionService and ExtractorService take this
            // screenshot service. It depends on neither of the first two, so the chain runs one
            // way only.
            register.RegisterSingleton<IScreenshotService>(r => new ScreenshotService(
                r.Get<IDriverService>(),
                r.Get<IDriverBrowserService>(),
                r.Get<IActivityActionService>(),
                r.Get<ITelemetryService>(),
                r.Get<IConfigService>(),
                r.Get<IApplicationScreenshotNodeProvider>(),
                r.Get<IPersistenceService>(),
                r.Get<IUiHighlightService>(),
                r.Get<IApplicationWindowsService>(),
                r.Get<ITaggedLoggerFactory>()
            ));

            register.RegisterSingleton<IServiceDependenciesVersionService>(r => new ServiceDependenciesVersionService(
                r.Get<IHttpClientBuilder>()
            ));

            // Many services and strategies read server configuration through this binding. It
            // needs only the HTTP builder and telemetry, and the builder does not depend on it in
            // turn.
            register.RegisterSingleton<IServerConfigurationService>(r => new ServerConfigurationService(
                r.Get<IHttpClientBuilder>(),
                r.Get<ITelemetryService>()
            ));

            // Like OSCultureInfo, this returns an existing instance, so every IConfigService
            // consumer in this method gets ActivitiesConfigService.Instance.
            register.RegisterSingleton<IConfigService>(_ => ActivitiesConfigService.Instance);
            register.RegisterSingleton<IKeyGeneratorService>(_ => new KeyGeneratorService());
            register.RegisterSingleton<IClassifierService>(r => new ClassifierService(
                r.Get<IHttpClientBuilder>(),
                r.Get<IIndicatedDataService>(),
                r.Get<IConfigService>(),
                r.Get<IPersistenceService>(),
                r.Get<ITaggedLoggerFactory>()
            ));

            // Wraps the access provider bound outside this method. The next line wraps this
            // wrapper in RuntimeUserIdentityProvider, and HttpClientBuilder consumes that
            // provider.
            register.RegisterSingleton<IActivitiesAccessProviderService>(r => new ActivitiesAccessProviderService(r.Get<IAccessProviderService>()));
            register.RegisterSingleton<IUserIdentityProvider>(r => new RuntimeUserIdentityProvider(r.Get<IActivitiesAccessProviderService>()));

            // Persistence and telemetry map to their NoImpl variants here. The many services above
            // that take IPersistenceService or ITelemetryService receive these bindings.
            register.RegisterSingleton<IPersistenceService>(_ => new PersistenceServiceNoImpl());
            register.RegisterSingleton<ITelemetryService>(_ => new TelemetryServiceNoImpl());
            register.RegisterSingleton<IUserIdService>(_ => new DefaultActivitiesUserIdService());

            // sema execution service
            register.RegisterSingleton<IExecutionActionService>(r => new ExecutionActionService(
                r.Get<IActivityActionService>(),
                r.Get<ITextItemMatchingService>(),
                r.Get<IDriverAsyncService>(),
                r.Get<IDriverService>(),
                r.Get<IDriverBrowserService>(),
                r.Get<IConfigService>(),
                r.Get<ISemaJsRunnerService>(),
                r.Get<ITaggedLoggerFactory>(),
                r.Get<IUiInputService>())
            );

            // Takes only a logger factory. FormFieldExecutor, bound next, is its consumer here.
            register.RegisterSingleton<IExecutionStateMachineFactory>(r =>
                new ExecutionStateMachineFactory(r.Get<ITaggedLoggerFactory>()));

            register.RegisterSingleton<IFormFieldExecutor>(r => new FormFieldExecutor(r.Get<IExecutionStateMachineFactory>()));
            // Gets only the resolver, so whatever it uses is looked up through r when needed
            // rather than fixed at construction. The concrete table strategy bindings below live
            // in the same register.
            register.RegisterSingleton<ITableExecutor>(r => new TableExecutor(r));
            // Uses IExecutionActionService, so the shared action service sits under both this
            // interaction layer and the strategies.
            register.RegisterSingleton<IExecutionInteractionService>(r => new ExecutionInteractionService(
                r.Get<IDriverService>(),
                r.Get<ISemaJsRunnerService>(),
                r.Get<IExecutionActionService>(),
                r.Get<ITaggedLoggerFactory>()));

            // wingman
            register.RegisterSingleton<IPromptToActivitiesGeneratorService>(r => new PromptToActivitiesGeneratorService(
                r.Get<IAccessProviderService>(),
                r.Get<IBaseLogger>())
            );

            // extractors and executors
            register.RegisterSingleton<IExtractorService>(r => new ExtractorService(
                r.Get<IDOMExtractorService>(),
                r.Get<IDriverAsyncService>(),
                r.Get<IScreenshotService>(),
                r.Get<IUiSystemService>(),
                r.Get<IHttpClientBuilder>()
            ));

            // Sits at the top of the execution path. It receives the driver-based schema executor,
            // the action service, the debugger scope factory and the driver service.
            register.RegisterSingleton<IExecutionService>(r => new ExecutionService(
                r.Get<IExecuteSchemaWithDriverService>(),
                r.Get<IExecutionActionService>(),
                r.Get<IBrowserDebuggerScopeFactory>(),
                r.Get<IDriverService>()
            ));

            // The strategy bindings are keyed by concrete class. Their dependencies are looked up
            // inside the lambdas, so adding them after the interface bindings does not limit what
            // they can use.
            RegisterExecutionStrategies(register);
            RegisterTableExecutionStrategies(register);

            // DOMExtractorService, bound far above, consumes this drawing service.
            register.RegisterSingleton<IImageDrawingService>(_ => new ImageDrawingService());

            // ProcessService is one of PdfService's inputs.
            register.RegisterSingleton<IProcessService>(_ => new ProcessService());
            // PdfServiceLibrary.IsEnabled is read when the factory runs, not when Register runs.
            // If it is false, consumers get PdfServiceNoImpl, and none of PdfService's seven
            // dependencies are requested from r, because only the chosen branch of the conditional
            // is evaluated.
            register.RegisterSingleton<IPdfService>(r => PdfServiceLibrary.IsEnabled
                ? new PdfService(
                r.Get<ITextItemMatchingService>(),
                r.Get<IProcessService>(),
                r.Get<IFileSystemService>(),
                r.Get<IImageService>(),
                r.Get<IPersistenceService>(),
                r.Get<IConfigService>(),
                r.Get<ITaggedLoggerFactory>())
                : new PdfServiceNoImpl());

            // Needs ICvClientService and IImageService from outside this method, plus the
            // screenshot service and debugger scope factory bound here. IndicatedDataService,
            // CVExtractorService and DOMExtractorService consume it.
            register.RegisterSingleton<IComputerVisionService>(r => new ComputerVisionService(
                r.Get<ICvClientService>(),
                r.Get<IImageService>(),
                r.Get<IDriverService>(),
                r.Get<IConfigService>(),
                r.Get<IHttpClientBuilder>(),
                r.Get<IScreenshotService>(),
                r.Get<IBrowserDebuggerScopeFactory>(),
                r.Get<ITelemetryService>(),
                r.Get<ITaggedLoggerFactory>()
            ));

            // Needs IVisionService, which is bound outside this method. VisionSelectItemStrategy
            // is the binding here that uses this detector.
            register.RegisterSingleton<IDropDownDetectionService>(r => new DropDownDetectionService(
                r.Get<IVisionService>(),
                r.Get<IPersistenceService>(),
                r.Get<IConfigService>()
            ));
        }

        /// <summary>
        /// These RegisterSingleton calls have no type argument, so each key is inferred from the
        /// lambda's return type, the concrete strategy class. Every strategy here takes
        /// IExecutionActionService; they differ in which driver, script-runner, matching and
        /// configuration services they add.
        /// </summary>
        private static void RegisterExecutionStrategies(IServiceRegister register)
        {
            // register all strategies
            register.RegisterSingleton(r => new CheckStrategy(r.Get<IExecutionActionService>()));
            // This binding and the next take the same five services in the same order. A later
            // select-item strategy adds IServerConfigurationService to that set.
            register.RegisterSingleton(r => new GenericWebSelectItemStrategy(
                r.Get<IExecutionActionService>(),
                r.Get<IActivityActionService>(),
                r.Get<IDriverService>(),
                r.Get<IDriverAsyncService>(),
                r.Get<ISemaJsRunnerService>()
                ));

            register.RegisterSingleton(r => new CoupaSelectItemStrategy(
                r.Get<IExecutionActionService>(),
                r.Get<IActivityActionService>(),
                r.Get<IDriverService>(),
                r.Get<IDriverAsyncService>(),
                r.Get<ISemaJsRunnerService>()
                ));

            // Unlike the select strategies just above, it takes text matching and configuration
            // services instead of IActivityActionService and the script runner.
            register.RegisterSingleton(r => new WorkdaySelectItemStrategy(
                r.Get<IExecutionActionService>(),
                r.Get<IDriverAsyncService>(),
                r.Get<IDriverService>(),
                r.Get<ITextItemMatchingService>(),
                r.Get<IConfigService>(),
                r.Get<IServerConfigurationService>()
                ));

            register.RegisterSingleton(r => new DynamicsSelectItemStrategy(
                r.Get<IExecutionActionService>(),
                r.Get<IActivityActionService>(),
                r.Get<IDriverService>(),
                r.Get<IDriverAsyncService>(),
                r.Get<ISemaJsRunnerService>(),
                r.Get<IServerConfigurationService>()
                ));

            register.RegisterSingleton(r => new DetectElementTypeStrategy(
                r.Get<IExecutionActionService>(),
                r.Get<ISemaJsRunnerService>()
                ));

            // This is the heaviest strategy. Because it pulls in CVExtractorService and
            // DropDownDetectionService, resolving it builds the computer-vision chain, including
            // the screenshot service and the HTTP builder.
            register.RegisterSingleton(r => new VisionSelectItemStrategy(
                r.Get<ICVExtractorService>(),
                r.Get<IDropDownDetectionService>(),
                r.Get<IImageService>(),
                r.Get<IExecutionActionService>(),
                r.Get<IDriverService>(),
                r.Get<IActivityActionService>(),
                r.Get<ITextItemMatchingService>(),
                r.Get<IConfigService>(),
                r.Get<ITaggedLoggerFactory>()));

            register.RegisterSingleton(r => new TypeIntoWebInputStrategy(r.Get<IExecutionActionService>()));
            // Works through the driver, activity-action and text matching services, with no script
            // runner.
            register.RegisterSingleton(r => new NativeSelectItemStrategy(
                r.Get<IDriverService>(),
                r.Get<IActivityActionService>(),
                r.Get<ITextItemMatchingService>(),
                r.Get<IExecutionActionService>()
                ));

            register.RegisterSingleton(r => new SelectRadioButtonStrategy(r.Get<IExecutionActionService>(), r.Get<ITextItemMatchingService>()));
            register.RegisterSingleton(r => new TypeIntoDesktopInputStrategy(r.Get<IExecutionActionService>()));
            register.RegisterSingleton(r => new TypeIntoDatepickerStrategy(
                r.Get<IExecutionActionService>(),
                r.Get<ISemaJsRunnerService>()
                ));

            // This is the only strategy in this method that takes ITelemetryService.
            register.RegisterSingleton(r => new NetSuiteSelectItemStrategy(
                r.Get<IExecutionActionService>(),
                r.Get<ISemaJsRunnerService>(),
                r.Get<IActivityActionService>(),
                r.Get<ITelemetryService>(),
                r.Get<ITextItemMatchingService>(),
                r.Get<IDriverAsyncService>(),
                r.Get<IDriverService>()
                ));

            register.RegisterSingleton(r => new NetSuiteTypeIntoStrategy(
                r.Get<IExecutionActionService>(),
                r.Get<IActivityActionService>(),
                r.Get<ISemaJsRunnerService>(),
                r.Get<IDriverService>()
                ));

            register.RegisterSingleton(r => new NetSuiteTypeIntoDatepickerStrategy(
                r.Get<IExecutionActionService>(),
                r.Get<IActivityActionService>(),
                r.Get<IDriverService>()
                ));

            register.RegisterSingleton(r => new WorkdayTypeIntoDatepickerStrategy(r.Get<IExecutionActionService>(), r.Get<ISemaJsRunnerService>()));
        }

        /// <summary>
        /// The table strategies are again keyed by concrete class. The first three hold
        /// IDOMExtractorService and ISemaJsRunnerService, while the factory at the end receives
        /// only the resolver.
        /// </summary>
        private static void RegisterTableExecutionStrategies(IServiceRegister register)
        {
            // register all table strategies
            register.RegisterSingleton(r => new NetSuiteTableStrategy(
                r.Get<ISemaJsRunnerService>(),
                r.Get<IDOMExtractorService>()
                ));

            // This execution and the next take the same seven services in the same order; the
            // second one adds IExecutionActionService.
            register.RegisterSingleton(r => new SAPFioriTableExecution(
                r.Get<IDriverService>(),
                r.Get<IDOMExtractorService>(),
                r.Get<IActivityActionService>(),
                r.Get<ISemaJsRunnerService>(),
                r.Get<ITaggedLoggerFactory>(),
                r.Get<IDriverBrowserService>(),
                r.Get<IServerConfigurationService>()
                ));

            register.RegisterSingleton(r => new SAPWebGuiTableExecution(
                r.Get<IDriverService>(),
                r.Get<IDOMExtractorService>(),
                r.Get<IActivityActionService>(),
                r.Get<ISemaJsRunnerService>(),
                r.Get<ITaggedLoggerFactory>(),
                r.Get<IDriverBrowserService>(),
                r.Get<IServerConfigurationService>(),
                r.Get<IExecutionActionService>()
                ));

            // Holds only the resolver, so the table executions bound just above are reachable
            // through it rather than passed in directly.
            register.RegisterSingleton(r =>
                new SAPTableExecutionStrategyFactory(r));
        }
    }
}
