/*
 * Implements the telemetry contract with members that do nothing: every method, including the
 * generic one, discards its arguments and returns an already-completed task. Callers can await or
 * ignore any of these calls and carry on at once. It can therefore stand wherever an
 * ITelemetryService is required but no telemetry should be recorded or sent.
 */
namespace UiPath.Semantic.Activities.Services
{
    using System.Diagnostics.CodeAnalysis;
    using Models;
    using Enums;
    using Contracts;

    /// <summary>
    /// The attribute keeps this type out of code-coverage measurement.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class TelemetryServiceNoImpl : ITelemetryService
    {
        /// <summary>
        /// Nothing is read from the arguments, so null or partial data passed here cannot cause an
        /// exception.
        /// </summary>
        public Task SendIndicateEventAsync(IndicateElementData indicateElement, bool isSource, IndicateElementType indicateType, bool isMapperRequested)
        {
            return Task.CompletedTask;
        }

        public Task SendExceptionAsync(Exception ex)
        {
            return Task.CompletedTask;
        }

        public Task SendSourceTypeAsync(DetectionType selected, DetectionType recommended)
        {
            return Task.CompletedTask;
        }

        public Task SendSchemaAsync(Schema schema, bool isSource)
        {
            return Task.CompletedTask;
        }

        public Task SendSchemaMatchingAsync(SchemaMatching predicted, SchemaMatching userDefined)
        {
            return Task.CompletedTask;
        }

        public Task SendInstallAsync()
        {
            return Task.CompletedTask;
        }

        public Task SendInstallExtensionAsync(string name, bool success, bool isUpgrade)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The application, the cache entry and the update flag are all ignored, so no record of
        /// cache use is kept here.
        /// </summary>
        public Task SendExecutionCacheAsync(string application, ExecutionCacheEntry entry, bool isUpdate)
        {
            return Task.CompletedTask;
        }

        public Task SendTransformationsAsync(IEnumerable<TransformationTelemetryEntry> transformations)
        {
            return Task.CompletedTask;
        }

        public Task SendAppEventAsync(AppEvent appEvent)
        {
            return Task.CompletedTask;
        }

        public Task SendAccidentalEventAsync(string ev, string alignment)
        {
            return Task.CompletedTask;
        }

        public Task SendAppScreenshotAsync(AppScreenshotDefinition definition, bool isMatched)
        {
            return Task.CompletedTask;
        }

        public Task SendPdfViewerAsync(string processName, string action)
        {
            return Task.CompletedTask;
        }

        public Task SendExecuteOperationAsync(ExecuteOperationAction action, ExecuteOperationSource source)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The data is dropped whatever type T is and whether or not an event name is given.
        /// </summary>
        public Task SendTelemetryAsync<T>(T data, string eventName = null)
        {
            return Task.CompletedTask;
        }

        public Task SendSourceAnalyzedEventAsync(SourceAnalysisTelemetryRequest request)
        {
            return Task.CompletedTask;
        }

        public Task SendDestinationAnalyzedEventAsync(DestinationAnalysisTelemetryRequest request)
        {
            return Task.CompletedTask;
        }

        public Task SendMappingsPredictedEventAsync(Schema sourceSchema, Schema destinationSchema, double predictionTime)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// This member has no Async suffix but, like the rest, returns Task.CompletedTask, so
        /// awaiting it completes immediately.
        /// </summary>
        public Task SendAnalysisAggregationEvent(AnalysisAggregationTelemetryRequest request)
        {
            return Task.CompletedTask;
        }
    }
}
