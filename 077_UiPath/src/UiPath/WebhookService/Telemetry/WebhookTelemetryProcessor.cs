/*
 * Filters Application Insights telemetry before the rest of the processor chain sees it. The
 * factory builds a processor that links to the next one and shares the settings, falling back to
 * the defaults when settings is null. The processor drops every request item and every successful
 * dependency call that is no slower than the limit, and passes all other items on.
 */
using Microsoft.ApplicationInsights.AspNetCore;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace UiPath.WebhookService.Telemetry
{
    /// <summary>
    /// Defines a class that filters which telemetry is sent.
    /// </summary>
    public class WebhookTelemetryProcessor : ITelemetryProcessor
    {
        private readonly int _dependencyDurationLimitToLog;
        private ITelemetryProcessor Next { get; set; }

        public WebhookTelemetryProcessor(ITelemetryProcessor next, WebhookServiceTelemetrySettings settings)
        {
            Next = next;
            // The limit is read once here, so changing the settings later does not affect this
            // instance.
            _dependencyDurationLimitToLog = settings.DependencyDurationLimitToLog;
        }

        public void Process(ITelemetry item)
        {
            if (item is RequestTelemetry)
            {
                return;
            }
            
            // With the default limit of 5000, a successful call of 5000 ms is dropped and one of
            // 5001 ms is forwarded. A failed call, or one whose Success is null, is always
            // forwarded.
            if (item is DependencyTelemetry dependencyTelemetry &&
                dependencyTelemetry.Success.HasValue &&
                dependencyTelemetry.Success.Value &&
                dependencyTelemetry.Duration.TotalMilliseconds <= _dependencyDurationLimitToLog)
            {
                return;
            }

            Next.Process(item);
        }
    }

    /// <summary>
    /// Defines a factory to register the custom telemetry filter.
    /// </summary>
    public class WebhookTelemetryProcessorFactory: ITelemetryProcessorFactory
    {
        private readonly WebhookServiceTelemetrySettings _settings;

        public WebhookTelemetryProcessorFactory(WebhookServiceTelemetrySettings settings)
        {
            // A null settings object gives the 5000 ms default.
            _settings = settings ?? new WebhookServiceTelemetrySettings();
        }
        
        public ITelemetryProcessor Create(ITelemetryProcessor nextProcessor)
        {
            return new WebhookTelemetryProcessor(nextProcessor, _settings);
        }
    }
}
