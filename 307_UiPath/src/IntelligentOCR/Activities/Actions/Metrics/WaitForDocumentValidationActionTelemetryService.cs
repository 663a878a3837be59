/*
 * Reports one telemetry event for waiting on a document validation action. The event carries the
 * field and page counts, whether an exception was reported, whether files were removed, seven
 * flags for which artifacts were downloaded, and the run time in milliseconds.
 */
using System;
using System.Diagnostics;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Telemetry.Events.Actions;

namespace UiPath.IntelligentOCR.Activities.Actions.Metrics
{
    internal static class WaitForDocumentValidationActionTelemetryService
    {
        /// <summary>
        /// The arguments are passed to the event constructor by position in this same order. Most
        /// of them are bools, so swapping two of them would still compile but would report the
        /// wrong flags.
        /// </summary>
        public static void TrackTelemetry(ITelemetryService telemetryService,
            int fieldCount,
            int pageCount,
            bool isExceptionReported,
            bool areFilesRemoved,
            bool originalFileDownloaded,
            bool textDownloaded,
            bool domDownloaded,
            bool taxonomyDownloaded,
            bool inputResultsDownloaded,
            bool outputResultsDownloaded,
            bool extractorsPayloadDownloaded,
            long runMilliseconds)
        {
            // Exceptions from creating or sending the event are caught and traced, so a telemetry
            // failure does not interrupt the action.
            try
            {
                telemetryService.TrackEvent(
                    new WaitForDocumentValidationActionEvent(fieldCount, pageCount,
                        isExceptionReported,
                        areFilesRemoved,
                        originalFileDownloaded,
                        textDownloaded,
                        domDownloaded,
                        taxonomyDownloaded,
                        inputResultsDownloaded,
                        outputResultsDownloaded,
                        extractorsPayloadDownloaded,
                        runMilliseconds));
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is passed as the only format
                // argument.
                Trace.TraceError(
                    "Could not track wait for document validation action telemetry. Error is {0}",
                    ex.ToString());
            }
        }
    }
}
