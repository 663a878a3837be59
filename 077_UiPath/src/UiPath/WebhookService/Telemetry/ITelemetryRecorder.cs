/*
 * Sends named metric values, optionally split by event type, and whole-event telemetry records.
 */
namespace UiPath.WebhookService.Telemetry
{
    public interface ITelemetryRecorder
    {
        void RecordServiceMetric(string name, object value, IEventTelemetry telemetryData = default);
        void RecordEvent(IEventTelemetry wet);
    }
}
