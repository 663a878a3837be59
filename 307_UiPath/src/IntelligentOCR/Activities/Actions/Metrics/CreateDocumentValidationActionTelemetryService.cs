/*
 * Sends one telemetry event for creating a document validation action. The event carries the field
 * count, the page count and the run time in milliseconds.
 */
using System;
using System.Diagnostics;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Telemetry.Events.Actions;

namespace UiPath.IntelligentOCR.Activities.Actions.Metrics
{
    internal static class CreateDocumentValidationActionTelemetryService
    {
        public static void TrackTelemetry(ITelemetryService telemetryService,
            int fieldCount,
            int pageCount,
            long runMilliseconds)
        {
            // Any exception from building or sending the event is caught and traced, so a
            // telemetry failure does not reach the calling action.
            try
            {
                telemetryService.TrackEvent(
                    new CreateDocumentValidationActionEvent(
                        fieldCount,
                        pageCount,
                        runMilliseconds));
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is passed as the only format
                // argument.
                Trace.TraceError(
                    "Could not track create document validation action telemetry. Error is {0}",
                    ex.ToString());
            }
        }
    }
}
