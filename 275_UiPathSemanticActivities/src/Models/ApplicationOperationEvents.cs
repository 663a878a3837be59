namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// The timed events of one copy and paste operation, in the order they were added, with what was indicated on
/// each side; the telemetry sums their durations when the execution starts.
/// </summary>
internal class ApplicationOperationEvents
{
    private readonly List<IApplicationEvent> _events = new();

    public IndicatedElementTelemetryInfo SourceInfo { get; set; }

    public IndicatedElementTelemetryInfo DestinationInfo { get; set; }

    public void AddApplicationEvent(IApplicationEvent applicationEvent) => _events.Add(applicationEvent);

    /// <summary>The latest event of the side and kind that belongs to the schema; null when there is none.</summary>
    public ApplicationSchemaEvent? GetLastSchemaEvent(string schemaIdentifier, EventSource source, ApplicationEventType type) =>
        _events.OfType<ApplicationSchemaEvent>()
            .LastOrDefault(e => e.SchemaIdentifier == schemaIdentifier && e.Source == source && e.Type == type);

    /// <summary>The latest event of the side and kind that belongs to no schema; null when there is none.</summary>
    public IApplicationEvent? GetLastNonSchemaEvent(EventSource source, ApplicationEventType type) =>
        _events.LastOrDefault(e => e is not ApplicationSchemaEvent && e.Source == source && e.Type == type);
}
