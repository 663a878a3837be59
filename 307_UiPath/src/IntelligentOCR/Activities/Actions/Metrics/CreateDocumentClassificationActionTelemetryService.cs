/*
 * Sends a CreateDocumentClassificationActionEvent with the classification count, page count and
 * run time in milliseconds to the given telemetry service. Any exception from building or sending
 * the event is written to Trace and swallowed, including one from a null service, so telemetry
 * cannot fail the caller.
 */
using System;
using System.Diagnostics;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Telemetry.Events.Actions;

namespace UiPath.IntelligentOCR.Activities.Actions.Metrics
{
    internal static class CreateDocumentClassificationActionTelemetryService
    {
        public static void TrackTelemetry(
            ITelemetryService telemetryService,
            int classificationCount,
            int pageCount,
            long runMilliseconds)
        {
            try
            {
                telemetryService.TrackEvent(new CreateDocumentClassificationActionEvent(
                    classificationCount,
                    pageCount,
                    runMilliseconds));
            }
            catch (Exception ex)
            {
                Trace.TraceError("Could not track create document classification action telemetry. Error is {0}", ex.ToString());
            }
        }
    }
}
