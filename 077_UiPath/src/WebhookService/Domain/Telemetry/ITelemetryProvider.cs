/*
 * Abstracts sending named events and metrics, with optional string properties and numeric
 * measurements, to a telemetry backend.
 */
namespace WebhookService.Domain.Telemetry;

public interface ITelemetryProvider
{
    void TrackEvent(
        string eventName,
        IDictionary<string, string>? properties = null,
        IDictionary<string, double>? metrics = null);

    void TrackMetric(
        string name,
        double value,
        IDictionary<string, string>? properties = null);
}
