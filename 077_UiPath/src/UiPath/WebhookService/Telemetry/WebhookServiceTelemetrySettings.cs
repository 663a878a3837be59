/*
 * Holds the dependency-duration threshold, in milliseconds, for telemetry filtering.
 */
namespace UiPath.WebhookService.Telemetry
{
    public class WebhookServiceTelemetrySettings
    {
        public int DependencyDurationLimitToLog { get; set; } = 5000;
    }
}
