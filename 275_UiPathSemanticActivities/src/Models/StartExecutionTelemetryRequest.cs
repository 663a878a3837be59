namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// What the telemetry of a paste's start reports: its source and destination schemas, whether the ribbon hides
/// after the paste and whether the mapper was always shown.
/// </summary>
internal class StartExecutionTelemetryRequest
{
    private StartExecutionTelemetryRequest(Schema sourceSchema, Schema destinationSchema, bool isAutoHideRibbonEnabled, bool isMapperEnforced)
    {
        SourceSchema = sourceSchema;
        DestinationSchema = destinationSchema;
        IsAutoHideRibbonEnabled = isAutoHideRibbonEnabled;
        IsMapperEnforced = isMapperEnforced;
    }

    public Schema SourceSchema { get; }

    public Schema DestinationSchema { get; }

    public bool IsAutoHideRibbonEnabled { get; }

    public bool IsMapperEnforced { get; }

    public static StartExecutionTelemetryRequest Create(Schema sourceSchema, Schema destinationSchema, bool isAutoHideRibbonEnabled, bool isMapperEnforced)
        => new StartExecutionTelemetryRequest(sourceSchema, destinationSchema, isAutoHideRibbonEnabled, isMapperEnforced);
}
