/*
 * Passes domain telemetry to an ITelemetryProvider as events and metrics, turning the Telemetry
 * entries into a string dictionary of properties. An ArgumentException raised while building that
 * dictionary or forwarding the call is caught, so that record is dropped.
 */
using WebhookService.Domain.Telemetry;

namespace UiPath.WebhookService.Telemetry
{
    public class CustomTelemetryRecorder : ITelemetryRecorder
    {
        private readonly ITelemetryProvider _client;

        public CustomTelemetryRecorder(ITelemetryProvider client)
        {
            _client = client;
        }

        void ITelemetryRecorder.RecordEvent(IEventTelemetry telemetryData)
        {
            try
            {
                // ToDictionary throws on a repeated key, and a null value becomes a null string
                // rather than the text "null".
                _client.TrackEvent(telemetryData.EventType, telemetryData.Telemetry.ToDictionary(x => x.Key, x => x.Value?.ToString()));
            }
            catch (ArgumentException)
            {
                //Swallow the dictionary add duplicate value property error
            }
        }

        void ITelemetryRecorder.RecordServiceMetric(string name, object value, IEventTelemetry telemetryData)
        {
            try
            {
                _client.TrackMetric(name, Convert.ToDouble(value), telemetryData?.Telemetry.ToDictionary(x => x.Key, x => x.Value?.ToString()));
            }
            catch (ArgumentException)
            {
                //Swallow the dictionary add duplicate value property error
            }
        }
    }
}
