/*
 * Recorder that discards every metric and event, so callers can record with no telemetry backend.
 */
namespace UiPath.WebhookService.Telemetry
{
    public class NullTelemetryRecorder : ITelemetryRecorder
    {
        void ITelemetryRecorder.RecordEvent(IEventTelemetry wet)
        {
        }

        void ITelemetryRecorder.RecordServiceMetric(string name, object value, IEventTelemetry telemetryData)
        {
        }
    }
}
