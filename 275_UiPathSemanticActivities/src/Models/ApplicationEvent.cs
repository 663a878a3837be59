namespace UiPath.Semantic.Activities.Models;

/// <summary>Which side of a copy and paste an application event belongs to.</summary>
internal enum EventSource
{
    Source,
    Destination,
    Matching
}

/// <summary>The steps of an operation whose times the telemetry reports.</summary>
internal enum ApplicationEventType
{
    UseIntegratedClipboardAI,
    RequestScreenClassification,
    ClassifyElement,
    UserClassifyElement,
    DetectSchema,
    WaitForDetection,
    AwaitDetections,
    RetrieveDetections,
    RetrieveLazySchema,
    WaitForScreenAnalysis,
    DifferentialSnapshotting,
    DifferentialRefreshSnapshotting,
    MatchSchema
}

/// <summary>One timed step of an operation: its side, its kind, when it began and (once known) when it ended.</summary>
internal interface IApplicationEvent
{
    EventSource Source { get; }

    ApplicationEventType Type { get; }

    DateTime StartTime { get; }

    DateTime? EndTime { get; }
}

internal class ApplicationEvent : IApplicationEvent
{
    public ApplicationEvent(EventSource source, DateTime startTime, DateTime? endTime, ApplicationEventType type)
    {
        Source = source;
        StartTime = startTime;
        EndTime = endTime;
        Type = type;
    }

    public EventSource Source { get; }

    public ApplicationEventType Type { get; }

    public DateTime StartTime { get; }

    public DateTime? EndTime { get; }

    /// <summary>The time from start to end; zero while the end is not known.</summary>
    public TimeSpan Duration => EndTime.HasValue ? EndTime.Value - StartTime : TimeSpan.Zero;
}

/// <summary>An application event of one schema, found again by the schema's telemetry identifier.</summary>
internal class ApplicationSchemaEvent : ApplicationEvent
{
    public ApplicationSchemaEvent(string schemaIdentifier, EventSource source, DateTime startTime, DateTime? endTime, ApplicationEventType type)
        : base(source, startTime, endTime, type)
    {
        SchemaIdentifier = schemaIdentifier;
    }

    public string SchemaIdentifier { get; }
}
