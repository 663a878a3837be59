/*
 * Forwards metrics and event records to an Application Insights TelemetryClient.
 */
using System.Linq;
using Microsoft.ApplicationInsights;

namespace UiPath.WebhookService.Telemetry
{
    public class TelemetryRecorder : ITelemetryRecorder
    {
        private readonly TelemetryClient _client;

        public TelemetryRecorder(TelemetryClient client)
        {
            _client = client;
        }

        void ITelemetryRecorder.RecordEvent(IEventTelemetry telemetryData)
        {
            // Event properties must be strings, so each value is converted with ToString; null
            // values stay null.
            _client.TrackEvent(telemetryData.EventType,
                telemetryData.Telemetry.ToDictionary(x => x.Key, x => x.Value?.ToString()));
        }

        void ITelemetryRecorder.RecordServiceMetric(string name, object value, IEventTelemetry telemetryData)
        {
            if (telemetryData == null)
            {
                _client.GetMetric(name).TrackValue(value);
                return;
            }

            // The dimension is named by nameof, which gives the literal text EventType, and each
            // value is split by the event's type.
            _client.GetMetric(name, nameof(telemetryData.EventType)).TrackValue(value, telemetryData.EventType);
        }
    }
}
