namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Telemetry for the source side of an analysis.
    /// </summary>
    internal class SourceAnalysisTelemetryRequest : AnalysisTelemetryRequest
    {
        public double ClassificationCompletionTime { get; init; }
    }

    /// <summary>
    /// Telemetry for the destination side, which also carries the source schema and source timings.
    /// </summary>
    internal class DestinationAnalysisTelemetryRequest : AnalysisTelemetryRequest
    {
        public Schema SourceSchema { get; init; }
        public double SourceCompletionTime { get; init; }
        public double SourceUserClassificationTime { get; init; }
        public double LazySourceSchemaCompletionTime { get; init; }
    }

    /// <summary>
    /// Fields shared by both source and destination analysis telemetry.
    /// </summary>
    internal abstract class AnalysisTelemetryRequest
    {
        public bool IsSource { get; init; }
        public bool IsBackground { get; init; }
        public IndicateElementData IndicateElementData { get; init; }
        public DetectionTypeData DetectionTypeData { get; init; }
        public double IndicateElementCompletionTime { get; init; }
        public double AnalysisTime { get; init; }
    }
}
