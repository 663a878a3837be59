using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// The semantic activities' telemetry as a host program sends it through its own telemetry service (which derives
/// from this one): each event is posted as JSON to an endpoint of the semantic server through the host's client.
/// Nothing is sent while the host says telemetry is off, and a failed send is logged, never thrown to the caller.
/// </summary>
internal abstract class SemanticTelemetryServiceBase
{
    private readonly IHttpClient _httpClient;

    protected SemanticTelemetryServiceBase(string applicationName, IHttpClient httpClient, ITaggedLoggerFactory loggerFactory)
    {
        _httpClient = httpClient;
        Logger = loggerFactory.Create(applicationName);
    }

    protected ITaggedLogger Logger { get; }

    /// <summary>Whether events are sent at all; the host reads its user's setting.</summary>
    protected virtual bool CanSendTelemetry() => true;

    /// <summary>Whether events may hold what can identify the user's content (page titles and the like).</summary>
    protected virtual bool CanCollectPII() => false;

    /// <summary>
    /// Posts the data as JSON to the endpoint (a path on the semantic server); a failure is logged, or thrown to the
    /// caller that asks for it.
    /// </summary>
    protected async Task SendAsync<T>(T data, string endpoint, bool throwException = false)
    {
        if (!CanSendTelemetry())
        {
            return;
        }

        try
        {
            using var response = await _httpClient.PostAsJsonAsync(data, endpoint, CancellationToken.None);
        }
        catch (Exception e)
        {
            Logger.Warning?.Write($"Telemetry not sent to {endpoint}: {e.Message}");
            if (throwException)
            {
                throw;
            }
        }
    }

    /// <summary>The kind, size and detection time of a detected schema, for the source or the destination.</summary>
    protected TelemetryEvent CreateSchemaTelemetryEvent(Schema schema, bool isSource)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent($"{GetSide(isSource)}.Schema");
        telemetryEvent.Add("DetectionType", schema.Technology);
        telemetryEvent.Add("Length", schema.GetElements().Count());
        telemetryEvent.Add("DetectionTime", schema.DetectionTime);
        telemetryEvent.Add("IsLazy", schema.IsLazy);
        return telemetryEvent;
    }

    public virtual Task SendSchemaAsync(Schema schema, bool isSource) =>
        SendAsync(CreateSchemaTelemetryEvent(schema, isSource), "telemetry");

    public virtual Task SendDetectionEvent(bool isSource, Schema schema)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent($"{GetSide(isSource)}.Detection");
        telemetryEvent.Add("DetectionType", schema.Technology);
        telemetryEvent.Add("Duration", GetSeconds(schema.DetectionStartTime, schema.DetectionEndTime));
        return SendAsync(telemetryEvent, "telemetry");
    }

    public virtual Task SendSchemaMatchingEvent(Schema sourceSchema, Schema destinationSchema, DateTime startTime, DateTime? endTime)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("SchemaMatching.Match");
        telemetryEvent.Add("SourceType", sourceSchema.Technology);
        telemetryEvent.Add("DestinationType", destinationSchema.Technology);
        telemetryEvent.Add("Duration", GetSeconds(startTime, endTime));
        return SendAsync(telemetryEvent, "telemetry");
    }

    public Task SendExceptionAsync(Exception ex)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("Exception");
        telemetryEvent.Add("Type", ex.GetType().FullName);
        telemetryEvent.Add("StackTrace", ex.StackTrace);
        if (CanCollectPII())
        {
            telemetryEvent.Add("Message", ex.Message);
        }

        return SendAsync(telemetryEvent, "telemetry");
    }

    public Task SendIndicateEventAsync(IndicateElementData indicateElement, bool isSource, IndicateElementType indicateType, bool isMapperRequested)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent($"{GetSide(isSource)}.Indicate");
        telemetryEvent.Add("OperationType", indicateType);
        telemetryEvent.Add("MapperRequested", isMapperRequested ? "Yes" : "No");
        telemetryEvent.Add("App", indicateElement?.Application);
        return SendAsync(telemetryEvent, "telemetry");
    }

    /// <summary>How many predicted mappings the user kept, changed or added.</summary>
    public Task SendSchemaMatchingAsync(SchemaMatching predicted, SchemaMatching userDefined)
    {
        var predictedPairs = GetPairs(predicted);
        var userPairs = GetPairs(userDefined);
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("SchemaMatching.UserDefined");
        telemetryEvent.Add("Predicted", predictedPairs.Count);
        telemetryEvent.Add("Kept", userPairs.Count(predictedPairs.Contains));
        telemetryEvent.Add("Changed", userPairs.Count(p => !predictedPairs.Contains(p)));
        return SendAsync(telemetryEvent, "telemetry");
    }

    public Task SendInstallAsync() => SendAsync(TelemetryEvent.CreateCAIEvent("Product.Install"), "telemetry");

    public Task SendExecutionCacheAsync(string application, ExecutionCacheEntry entry, bool isUpdate)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("Execution.Cache");
        telemetryEvent.Add("App", application);
        telemetryEvent.Add("Key", entry.Key);
        telemetryEvent.Add("Type", entry.Type);
        telemetryEvent.Add("IsUpdate", isUpdate);
        return SendAsync(telemetryEvent, "telemetry");
    }

    public Task SendTransformationsAsync(IEnumerable<TransformationTelemetryEntry> transformations)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("Transformations");
        telemetryEvent.Add("Commands", transformations.Select(t => t.Command).ToArray().ToJson());
        telemetryEvent.Add("Errors", transformations.Count(t => !string.IsNullOrEmpty(t.Error)));
        return SendAsync(telemetryEvent, "telemetry");
    }

    public Task SendAccidentalEventAsync(string ev, string alignment)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("Accidental");
        telemetryEvent.Add("Event", ev);
        telemetryEvent.Add("Alignment", alignment);
        return SendAsync(telemetryEvent, "telemetry");
    }

    public Task SendAppScreenshotAsync(AppScreenshotDefinition definition, bool isMatched)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("AppScreenshot");
        telemetryEvent.Add("Name", definition.Name);
        telemetryEvent.Add("App", definition.App);
        telemetryEvent.Add("IsMatched", isMatched);
        return SendAsync(telemetryEvent, "telemetry");
    }

    public Task SendPdfViewerAsync(string processName, string action)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("PdfViewer");
        telemetryEvent.Add("Process", processName);
        telemetryEvent.Add("Action", action);
        return SendAsync(telemetryEvent, "telemetry");
    }

    public Task SendExecuteOperationAsync(ExecuteOperationAction action, ExecuteOperationSource source)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("Operation.Execute");
        telemetryEvent.Add("Action", action);
        telemetryEvent.Add("Source", source);
        return SendAsync(telemetryEvent, "telemetry");
    }

    /// <summary>An event named by the caller (else by the data's type) whose data goes as JSON.</summary>
    public Task SendTelemetryAsync<T>(T data, string eventName = null) => SendTelemetryAsync(data, eventName, false);

    /// <summary>As above; with throwException a failed send reaches the caller.</summary>
    public Task SendTelemetryAsync<T>(T data, string eventName, bool throwException)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent(eventName ?? typeof(T).Name);
        if (data != null)
        {
            telemetryEvent.Add("Data", data.ToJson());
        }

        return SendAsync(telemetryEvent, "telemetry", throwException);
    }

    public Task SendSourceAnalyzedEventAsync(SourceAnalysisTelemetryRequest request) =>
        SendAsync(CreateAnalyzedEvent(request, "Source"), "telemetry");

    public Task SendDestinationAnalyzedEventAsync(DestinationAnalysisTelemetryRequest request) =>
        SendAsync(CreateAnalyzedEvent(request, "Destination"), "telemetry");

    public Task SendMappingsPredictedEventAsync(Schema sourceSchema, Schema destinationSchema, double predictionTime)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent("Mappings.Predicted");
        telemetryEvent.Add("SourceType", sourceSchema.Technology);
        telemetryEvent.Add("DestinationType", destinationSchema.Technology);
        telemetryEvent.Add("PredictionTime", predictionTime);
        return SendAsync(telemetryEvent, "telemetry");
    }

    private static TelemetryEvent CreateAnalyzedEvent(AnalysisTelemetryRequest request, string side)
    {
        var telemetryEvent = TelemetryEvent.CreateCAIEvent($"{side}.Analyzed");
        telemetryEvent.Add("IsBackground", request.IsBackground);
        telemetryEvent.Add("DetectionType", request.DetectionTypeData?.DetectionType);
        telemetryEvent.Add("IndicateElementTime", request.IndicateElementCompletionTime);
        telemetryEvent.Add("AnalysisTime", request.AnalysisTime);
        return telemetryEvent;
    }

    private static HashSet<(string, string)> GetPairs(SchemaMatching matching) =>
        new((matching?.Mappings ?? []).Where(m => m.TargetIdentifier != null).Select(m => (m.SourceIdentifier, m.TargetIdentifier)));

    private static string GetSide(bool isSource) => isSource ? "Source" : "Destination";

    private static double GetSeconds(DateTime startTime, DateTime? endTime) =>
        endTime.HasValue ? (endTime.Value - startTime).TotalSeconds : 0;
}
