/*
 * Implements the telemetry abstraction by handing each call unchanged to an Application Insights
 * TelemetryClient.
 */
using Microsoft.ApplicationInsights;

namespace WebhookService.Domain.Telemetry;

public class TelemetryProvider : ITelemetryProvider
{
    private readonly TelemetryClient _client;

    public TelemetryProvider(TelemetryClient client)
    {
        _client = client;
    }

    public void TrackEvent(
        string eventName,
        IDictionary<string, string>? properties = null, IDictionary<string, double>? metrics = null)
    {
        // Null properties or metrics are passed on as null.
        _client.TrackEvent(eventName, properties, metrics);
    }

    public void TrackMetric(string name, double value, IDictionary<string, string>? properties = null)
    {
        _client.TrackMetric(name, value, properties);
    }
}
