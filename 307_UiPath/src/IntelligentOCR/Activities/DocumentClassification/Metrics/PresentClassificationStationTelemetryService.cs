/*
 * Sends one telemetry event for the classification station, carrying the classification counts in
 * and out, the page count, whether an exception is reported, and the run time in milliseconds.
 */
using System;
using System.Diagnostics;
using TelemetryClient.Contracts.Model;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Telemetry.Events.PresentClassificationStation;

namespace UiPath.IntelligentOCR.Activities.DocumentClassification.Metrics
{
    internal static class PresentClassificationStationTelemetryService
    {
        public static void TrackTelemetry(ITelemetryService telemetryService, int classificationInCount, int classificationOutCount, int pageCount, bool isReportException, long runMilliseconds)
        {
            // Any exception from building or sending the event, including one from a null service,
            // is caught and traced, so this method never throws to its caller.
            try
            {
                telemetryService.TrackEvent(new PresentCSEvent(classificationInCount, classificationOutCount, pageCount, isReportException, runMilliseconds));
            }
            catch (Exception arg)
            {
                Trace.TraceError("Could not track create action telemetry. Error is {0}", arg.ToString());
            }
        }
    }
}
