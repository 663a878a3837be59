/*
 * Holds the current source and destination schema contexts and raises change events when either
 * one is replaced or when an async context's loading state changes. Schemas arrive from indicate
 * requests through the detection operation factory, from command-line CSV or JSON paths, from a
 * per-key cache of earlier source contexts, and from lazy expansion through the detection service.
 * The fields are only ever assigned through the Source and Destination setters. Each setter
 * unhooks the old context, stores the new one, hooks its loading event and notifies listeners; the
 * Source setter also caches the new context. Initialize wires the command-line provider and does
 * the first command-line load.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Services.CommandLine;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationCore;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Properties;

namespace UiPath.ClipboardAI.Services
{
    internal class SchemaProvider : 
        ISchemaProvider, 
        IServiceInitializer
    {
        private readonly ISchemaDetectionOperationFactory _schemaDetectionOperationFactory;
        private readonly IIndicatedDataService _indicatedDataService;
        private readonly IPersistenceService _persistenceService;
        private readonly IExternalSchemaLoader _externalSchemaLoader;
        private readonly ITelemetryService _telemetryService;
        private readonly ISchemaDetectionService _schemaDetectionService;

        /// <summary>
        /// Backing field written only by the Source setter, so every change goes through its event
        /// and caching logic.
        /// </summary>
        private ISchemaContext _source;
        private ISchemaContext _destination;
        private ICommandLineDataProvider _commandLineData;
        /// <summary>
        /// Source contexts keyed by detection type, custom model identifier and page range; only
        /// contexts with a schema and no exception are stored.
        /// </summary>
        private Dictionary<string, ISchemaContext> _cachedSources = new Dictionary<string, ISchemaContext>();

        public SchemaProvider(
            IIndicatedDataService indicatedDataService,
            ISchemaDetectionOperationFactory schemaDetectionOperationFactory,
            IPersistenceService persistenceService,
            IExternalSchemaLoader externalSchemaLoader,
            ISchemaDetectionService schemaDetectionService,
            ITelemetryService telemetryService)
        {
            _indicatedDataService = indicatedDataService;
            _schemaDetectionOperationFactory = schemaDetectionOperationFactory;
            _persistenceService = persistenceService;
            _externalSchemaLoader = externalSchemaLoader;
            _telemetryService = telemetryService;
            _schemaDetectionService = schemaDetectionService;
        }

        public event EventHandler SourceSchemaChanged;
        public event EventHandler DestinationSchemaChanged;

        public Schema SourceSchema => Source?.Schema;
        public Schema DestinationSchema => Destination?.Schema;

        public ISchemaContext Source
        {
            get => _source;
            private set
            {
                // Assigning the same instance is a no-op, so no event is raised and no handler is
                // attached twice.
                if (_source == value)
                {
                    return;
                }

                // Detaches the loading handlers from the outgoing context so it can no longer
                // raise schema-changed events after being replaced.
                OnSchemaContextChanging(_source);
                _source = value;
                OnSourceContextChanged();
            }
        }

        public ISchemaContext Destination
        {
            get => _destination;
            private set
            {
                if (_destination == value)
                {
                    return;
                }

                // The shared helper removes both handlers, which is harmless because removing an
                // unattached handler does nothing.
                OnSchemaContextChanging(_destination);
                _destination = value;
                OnDestinationContextChanged();
            }
        }

        public void Initialize(ServiceInitializerContext context)
        {
            // Initialize may run again with a new context; detaching from the previous provider
            // keeps a single subscription.
            if (_commandLineData != null)
            {
                _commandLineData.CommandLineInvoked -= OnCommandLineInvoked;
            }
                
            _commandLineData = context.CommandLine;
            _commandLineData.CommandLineInvoked += OnCommandLineInvoked;

            // At startup both sides are loaded, but later invocations through OnCommandLineInvoked
            // reload only the source.
            LoadSourceSchemaByCommandLine(_commandLineData.Data);
            LoadDestinationSchemaByCommandLine(_commandLineData.Data);
        }

        public void LoadSchema(LoadSchemaRequest request)
        {
            var detectSchemaOperation = _schemaDetectionOperationFactory.CreateOperation(new DetectSchemaRequest
            {
                DetectionTypeData = request.DetectionTypeData,
                IndicateElement =  request.IndicateElement,
                IsSource =  request.IsSource
            });

            // The context is assigned at once, before detection finishes; progress reaches
            // listeners through IsLoadingChanged, which the setter hooks.
            var schemaContext = AsyncSchemaContext.From(request.IndicateElement, detectSchemaOperation);

            if (request.IsSource)
            {
                Source = schemaContext;
            }
            else
            {
                Destination = schemaContext;
            }
        }

        public void LoadSourceSchema(ISchemaContext source)
        {
            Source = source;
        }

        public void LoadDestinationSchema(ISchemaContext destination)
        {
            Destination = destination;
        }

        public async Task LoadLazySourceSchemaAsync(CancellationToken token)
        {
            // This overload needs both schemas because passing null queries makes the other
            // overload expand the source using the destination schema.
            if (SourceSchema == null || DestinationSchema == null || token.IsCancellationRequested)
            {
                return;
            }

            await LoadLazySourceSchemaAsync(null, token);
        }

        public async Task LoadLazySourceSchemaAsync(string[] queries, CancellationToken token)
        {
            // Only a source schema marked lazy is expanded; any other source leaves this a no-op.
            if (SourceSchema is not { IsLazy: true } || token.IsCancellationRequested)
            {
                return;
            }

            var startTime = DateTime.UtcNow;
            // Non-null queries drive expansion from the queries; null falls back to expansion
            // guided by the destination schema.
            var result = queries != null
                ? await _schemaDetectionService.LoadLazySchemaAsync(new Semantic.Activities.Models.LoadLazySchemaRequests.LoadLazySchemaFromQueriesRequest
                {
                    LazySchema = SourceSchema,
                    Queries = queries
                }, token)
                : await _schemaDetectionService.LoadLazySchemaAsync(new Semantic.Activities.Models.LoadLazySchemaRequests.LoadLazySchemaFromSchemaRequest
                {
                    LazySchema = SourceSchema,
                    DestinationSchema = DestinationSchema,
                }, token);
            
            // A null result leaves the current source untouched; telemetry reports the time from
            // before the service call to now.
            if (result != null)
            {
                Source = result;
                _telemetryService.SendDetectionFromLazySchemaEvent(result.Schema, startTime, DateTime.UtcNow);
            }
        }

        public Task ReloadDestinationSchemaAsync(CancellationToken token)
        {
            return ReloadSchemaAsync(false, token);
        }

        public void ResetSourceSchemaCache()
        {
            // Replacing the dictionary rather than clearing it drops every cached source at once.
            _cachedSources = new Dictionary<string, ISchemaContext>();
        }

        public void LoadSourceSchemaFromCache(DetectionTypeData detectionTypeData, FilePageRange filePageRange)
        {
            // Defaults a missing range to (0,0), the same default CacheSourceSchema uses, so both
            // build identical keys.
            filePageRange ??= new FilePageRange(0, 0);
            
            var key = GetSchemaCacheKey(filePageRange, detectionTypeData);
            _cachedSources.TryGetValue(key, out var cachedSource);

            // On a cache miss TryGetValue yields null, so the current source is cleared rather
            // than kept.
            Source = cachedSource;
        }

        public void ConfirmSourceSchema()
        {
            if (Source == null)
            {    
                throw new InvalidOperationException("Source is not available");
            }

            // Only AsyncSchemaContext instances that have not finished loading are rejected here.
            if (Source is AsyncSchemaContext { IsLoaded: false })
            {
                throw new InvalidOperationException("An async schema can NOT be confirmed.");
            }

            // Rebuilds the source as a plain SchemaContext with the same indicate data, schema and
            // exception; the new instance fires SourceSchemaChanged and is re-cached.
            Source = SchemaContext.From(
                Source.IndicateData,
                Source.Schema,
                true,
                Source.Exception);
        }

        public void ResetSourceSchema()
        {
            Source = null;
        }

        public void ResetDestinationSchema()
        {
            Destination = null;
        }

        private async Task ReloadSchemaAsync(bool isSource, CancellationToken token)
        {
            // Expects the chosen context and its schema to be present, since both are dereferenced
            // below.
            var context = isSource ? Source : Destination;
            var isImageEvaluated = await TryRefreshImageAsync(context.IndicateData, token);
            // Cancellation during the image refresh ends the reload quietly without throwing.
            if (token.IsCancellationRequested)
            {
                return;
            }
        
            if (!isImageEvaluated)
            {
                throw new ReloadSchemaException(isSource, GetApplicationNotAvailableMessage(isSource));
            }

            // Re-runs detection with the same indicated element and detection type, which replaces
            // the current context through LoadSchema.
            var request = new LoadSchemaRequest(isSource, context.IndicateData, context.Schema.DetectionTypeData);
            LoadSchema(request);
            // Reads the property again because LoadSchema just replaced it, then waits for the new
            // context's detection to complete.
            await ((IAsyncSchemaContext)(isSource ? Source : Destination)).CompleteAsync(token);
        }


        private async Task<bool> TryRefreshImageAsync(IndicateElementData data, CancellationToken token)
        {
            try
            {
                return await _indicatedDataService.RefreshImageAsync(data, token);
            }
            catch
            {
                return false;
            }
        }

        private void OnCommandLineInvoked(object sender, CommandLineEventArgs args)
        {
            LoadSourceSchemaByCommandLine(args.CommandLineData);
        }

        private void OnSchemaContextChanging(ISchemaContext currentContext)
        {
            if (currentContext is IAsyncSchemaContext asyncContext)
            {
                asyncContext.IsLoadingChanged -= OnSourceIsLoadingChanged;
                asyncContext.IsLoadingChanged -= OnDestinationIsLoadingChanged;
            }
        }

        private void OnSourceContextChanged()
        {
            CacheSourceSchema();
            // Caching runs before the new handler is hooked and before listeners are notified.
            if (Source is IAsyncSchemaContext asyncContext)
            {
                asyncContext.IsLoadingChanged += OnSourceIsLoadingChanged;
            }

            SourceSchemaChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnDestinationContextChanged()
        {
            if (Destination is IAsyncSchemaContext asyncContext)
            {
                asyncContext.IsLoadingChanged += OnDestinationIsLoadingChanged;
            }

            DestinationSchemaChanged?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Turns loading-state changes of the async source into source schema-changed
        /// notifications.
        /// </summary>
        private void OnSourceIsLoadingChanged(object sender, EventArgs e)
        {
            SourceSchemaChanged?.Invoke(this, EventArgs.Empty);
        }
        
        private void OnDestinationIsLoadingChanged(object sender, EventArgs e)
        {
            DestinationSchemaChanged?.Invoke(this, EventArgs.Empty);
        }

        private void LoadSourceSchemaByCommandLine(ICommandLineData commandLine)
        {
            if (TryGetSchemaFromPath(commandLine?.CopyFromCsvPath, commandLine?.CopyFromJsonPath, out var schema))
            {
                // Each command-line source load starts a fresh telemetry operation; saving the
                // schema is not awaited.
                _telemetryService.StartOperation(Guid.NewGuid().ToString());
                Source = SchemaContext.From(schema.IndicateElementData, schema, true);
                _telemetryService.SendIndicatedElementInfoEvent(new IndicatedElementTelemetryInfo
                {
                    IsSource = true,
                    IsBackground = true
                });
                _persistenceService.SaveSchemaAsync(schema).DoNotAwait();
            }
        }

        private void LoadDestinationSchemaByCommandLine(ICommandLineData commandLine)
        {
            if (TryGetSchemaFromPath(commandLine?.PasteToCsvPath, commandLine?.PasteToJsonPath, out var schema))
            {
                // The destination registers its element id with telemetry instead of starting a
                // new operation.
                _telemetryService.AddNewDestinationId(schema.IndicateElementData.Id);
                Destination = SchemaContext.From(schema.IndicateElementData, schema, false);
                _telemetryService.SendIndicatedElementInfoEvent(new IndicatedElementTelemetryInfo());
                _persistenceService.SaveSchemaAsync(schema).DoNotAwait();
            }
        }

        private bool TryGetSchemaFromPath(string csvPath, string jsonPath, out Schema schema)
        {
            // CSV is tried first and JSON only if CSV fails; on failure schema keeps whatever the
            // loader set.
            if (_externalSchemaLoader.TryLoadSchemaFromCsv(csvPath, out schema)
                || _externalSchemaLoader.TryLoadSchemaFromJson(jsonPath, out schema))
            {
                // The clone keeps plain elements and tables and passes null as the middle
                // argument; its indicate data is rebuilt from the image fields alone.
                var clonedSchema = schema.Clone(schema.PlainElements, null, schema.Tables);
                clonedSchema.IndicateElementData = new IndicateElementData
                {
                    ImageBase64 = schema.ImageBase64,
                    ImageArea = schema.ImageArea
                };

                schema = clonedSchema;
                return true;
            }

            return false;
        }

        private void CacheSourceSchema()
        {
            // Skips contexts with no schema or with an exception, so failed detections are never
            // served from the cache.
            if (SourceSchema is null || Source.Exception != null)
            {
                return;
            }

            // The key has the form "detectionType:customModelIdentifier:range", using (0,0) when
            // no page range is set.
            var key = GetSchemaCacheKey(SourceSchema.IndicateElementData?.FilePageRange ?? new FilePageRange(0, 0), SourceSchema.DetectionTypeData);
            _cachedSources[key] = Source;
        }

        private static string GetApplicationNotAvailableMessage(bool isSource)
        {
            // The source message comes from the ClipboardAI resources and the destination message
            // from the UIAutomationNext resources.
            return isSource
                ? ClipboardAI.Properties.UiPath_ClipboardAI.SourceNotAvailableExceptionMessage
                : UiPath_UIAutomationNext.DestinationNotAvailableExceptionMessage;
        }

        private static string GetSchemaCacheKey(FilePageRange range, DetectionTypeData data)
        {
            return $"{data.DetectionType}:{data.CustomModelIdentifier}:{range}";
        }
    }
}
