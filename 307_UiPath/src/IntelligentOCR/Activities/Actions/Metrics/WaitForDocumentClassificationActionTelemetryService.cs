/*
 * Reports one WaitForDocumentClassificationActionEvent built from the caller's counts, its
 * download and cleanup flags and the run time. The arguments are passed in the same order the
 * event constructor takes them. Errors while tracking, including a null telemetry service, are
 * written to Trace and not rethrown, so a telemetry problem never interrupts the waiting action.
 */
using System;
using System.Diagnostics;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Telemetry.Events.Actions;

namespace UiPath.IntelligentOCR.Activities.Actions.Metrics
{
    internal static class WaitForDocumentClassificationActionTelemetryService
    {
        public static void TrackTelemetry(
            ITelemetryService telemetryService,
            int classificationInCount,
            int classificationOutCount,
            int pageCount,
            bool exceptionReported,
            bool filesRemoved,
            bool originalFileDownloaded,
            bool textDownloaded,
            bool domDownloaded,
            bool taxonomyDownloaded,
            bool inputResultsDownloaded,
            bool outputResultsDownloaded,
            long runMilliseconds)
        {
            try
            {
                // The flags are positional booleans, so swapping two of them here would still
                // compile and would silently mislabel the event.
                telemetryService.TrackEvent(new WaitForDocumentClassificationActionEvent(
                    classificationInCount,
                    classificationOutCount,
                    pageCount,
                    exceptionReported,
                    filesRemoved,
                    originalFileDownloaded,
                    textDownloaded,
                    domDownloaded,
                    taxonomyDownloaded,
                    inputResultsDownloaded,
                    outputResultsDownloaded,
                    runMilliseconds));
            }
            catch (Exception ex)
            {
                Trace.TraceError("Could not track wait for document classification action telemetry. Error is {0}", ex.ToString());
            }
        }
    }
}
