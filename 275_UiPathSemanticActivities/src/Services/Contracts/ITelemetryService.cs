using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Sends the activities' telemetry events.
    /// </summary>
    internal interface ITelemetryService
    {
        Task SendIndicateEventAsync(IndicateElementData indicateElement, bool isSource, IndicateElementType indicateType, bool isMapperRequested);

        Task SendExceptionAsync(Exception ex);

        Task SendSourceTypeAsync(DetectionType selected, DetectionType recommended);

        Task SendSchemaAsync(Schema schema, bool isSource);

        Task SendSchemaMatchingAsync(SchemaMatching predicted, SchemaMatching userDefined);

        Task SendInstallAsync();

        Task SendInstallExtensionAsync(string name, bool success, bool isUpgrade);

        Task SendExecutionCacheAsync(string application, ExecutionCacheEntry entry, bool isUpdate);

        Task SendTransformationsAsync(IEnumerable<TransformationTelemetryEntry> transformations);

        Task SendAppEventAsync(AppEvent appEvent);

        Task SendAccidentalEventAsync(string ev, string alignment);

        Task SendAppScreenshotAsync(AppScreenshotDefinition definition, bool isMatched);

        Task SendPdfViewerAsync(string processName, string action);

        Task SendExecuteOperationAsync(ExecuteOperationAction action, ExecuteOperationSource source);

        Task SendTelemetryAsync<T>(T data, string eventName = null);

        Task SendSourceAnalyzedEventAsync(SourceAnalysisTelemetryRequest request);

        Task SendDestinationAnalyzedEventAsync(DestinationAnalysisTelemetryRequest request);

        Task SendMappingsPredictedEventAsync(Schema sourceSchema, Schema destinationSchema, double predictionTime);

        Task SendAnalysisAggregationEvent(AnalysisAggregationTelemetryRequest request);
    }
}
