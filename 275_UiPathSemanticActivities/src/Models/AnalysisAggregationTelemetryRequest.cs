/*
 * Groups the source and destination schemas, their per-side telemetry requests, an overall
 * analysis time and two boolean flags into one object whose properties can be set only at
 * initialization.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal class AnalysisAggregationTelemetryRequest
    {
        public Schema SourceSchema { get; init; }
        public Schema DestinationSchema { get; init; }

        public double AnalysisTime { get; init; }

        public SourceAnalysisTelemetryRequest SourceAnalysisTelemetryRequest { get; init; }
        public DestinationAnalysisTelemetryRequest DestinationAnalysisTelemetryRequest { get; init; }
        public bool IsAutoHideRibbonEnabled { get; init; }
        public bool IsMapperEnforced { get; init; }
    }
}
