/*
 * Summarises a classify-document scope run as the event DocUnderstanding.RunClassifyDocumentScope
 * in the default container. It carries the classifier count, requested document type count, total
 * run time and an array of RunClassifierMetrics.
 */
using TelemetryClient.Contracts.Model;

namespace UiPath.TorvaVio.Telemetry.Events
{
    class RunClassifyDocumentScopeEvent : TelemetryEvent
    {
        public RunClassifyDocumentScopeEvent(int classifierCount, int requestedDocTypeCount, long runMilliseconds, ClassifyDocumentScope.RunClassifierMetrics[] runClassifierMetrics)
            : base("DocUnderstanding.RunClassifyDocumentScope", TelemetryConstants.DefaultContainer)
        {
            // ClassifierCount is stored as given and is not derived from the array's length; the
            // array is kept by reference.
            ClassifierCount = classifierCount;
            RunClassifierMetrics = runClassifierMetrics;
            RequestedDocTypeCount = requestedDocTypeCount;
            RunMilliseconds = runMilliseconds;
        }

        public int ClassifierCount { get; }
        
        public int RequestedDocTypeCount { get; }
        
        public ClassifyDocumentScope.RunClassifierMetrics[] RunClassifierMetrics { get; }
        
        public long RunMilliseconds { get; }
    }
}
