/*
 * Builds and sends one telemetry event for a classify-document scope run. It pairs each collected
 * partial metric with the requested document type count and the task time stored at the same
 * classifier index.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Telemetry.Events;
using UiPath.TorvaVio.Telemetry.Events.ClassifyDocumentScope;
using UiPath.TorvaVio.Utils.Tasks;

namespace UiPath.IntelligentOCR.Activities.DocumentClassification.Metrics
{
    internal static class ScopeTelemetryService
    {
        public static void TrackMetrics(ITelemetryService telemetryService, TimeTaskResult<ClassifierResult>[] timeTaskResults, ConcurrentQueue<RunClassifierPartialMetrics> runClassifierPartialMetrics, int[] requestedDocTypeCounts, long runScopeMilliseconds)
        {
            try
            {
                // ClassifierIndex must be a valid index into both arrays. An out-of-range index
                // throws inside the try, so the whole event is dropped and only a trace is
                // written.
                var metrics = runClassifierPartialMetrics.Select((pm) => new RunClassifierMetrics(pm.ClassifierClassName, pm.PageCount, pm.DocumentTypeCount, requestedDocTypeCounts[pm.ClassifierIndex], timeTaskResults[pm.ClassifierIndex].TaskRunMilliseconds)).ToArray();
                // The event records how many metrics there are and the sum of requested counts.
                // For example, metrics for indices 0 and 1 with requested counts 3 and 5 give a
                // count of 2 and a total of 8.
                var evt = new RunClassifyDocumentScopeEvent(metrics.Length, metrics.Sum((cm) => cm.RequestedDocTypeCount), runScopeMilliseconds, metrics);
                telemetryService.TrackEvent(evt);
            }
            catch (Exception arg)
            {
                Trace.TraceError("Error tracking telemetry for ClassifyDocumentScope. Error is {0}", arg.ToString());
            }
        }
    }
}
