/*
 * Metric names used by event telemetry for each lifecycle stage, from received through created and
 * processing to processed or failed.
 */
namespace UiPath.WebhookService.Telemetry
{
    public static class TelemetryMetrics
    {
        public static string NumberOfEventsReceived = "events.received.count";
        public static string NumberOfEventsAdded = "events.created.count";
        public static string NumberOfEventsProcessing = "events.processing.count";
        public static string NumberOfEventsProcessed = "events.processed.count";
        public static string NumberOfEventsFailed = "events.failed.count";
    }
}
