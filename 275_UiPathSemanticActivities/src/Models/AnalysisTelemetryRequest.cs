namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Telemetry for the source side of an analysis.
    /// </summary>
    internal class SourceAnalysisTelemetryRequest : AnalysisTelemetryRequest
    {
        public double ClassificationCompletionTime { get; init; }
        public double UserClassificationTime { get; init; }
        public double LazySchemaCompletionTime { get; init; }

        /// <summary>The source's analysis adds its classification, the user's choice and the lazy schema's loading.</summary>
        public override double AnalysisTime =>
            base.AnalysisTime + ClassificationCompletionTime + UserClassificationTime + LazySchemaCompletionTime;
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
        public int NumberOfElements { get; init; }
        public double DetectionCompletionTime { get; init; }
        public double WaitedForDetectionsTime { get; init; }

        /// <summary>The time from the indicated element to its analysed schema: detection and the wait for it (seconds).</summary>
        public virtual double AnalysisTime => DetectionCompletionTime + WaitedForDetectionsTime;

        /// <summary>Indication and analysis together.</summary>
        public double TotalTime => IndicateElementCompletionTime + AnalysisTime;
    }
}
