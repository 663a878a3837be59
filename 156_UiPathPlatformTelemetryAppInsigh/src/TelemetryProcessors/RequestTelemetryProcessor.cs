/*
 * Drops successful, fast requests whose URL matches a configured substring, and forwards all other
 * telemetry to the next processor. Here a URL match causes dropping rather than keeping.
 */
using System;
using System.Linq;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors
{
    public interface IRequestTelemetryConfiguration
    {
        TimeSpan? Duration { get; }
        System.Collections.Generic.IEnumerable<string> Uris { get; }
    }

    public sealed class RequestTelemetryProcessor : ITelemetryProcessor
    {
        private readonly ITelemetryProcessor _next;
        private readonly IRequestTelemetryConfiguration _configuration;

        public RequestTelemetryProcessor(ITelemetryProcessor next, IRequestTelemetryConfiguration configuration)
        {
            _next = next;
            _configuration = configuration;
        }

        public void Process(ITelemetry item)
        {
            if (item is RequestTelemetry request && SkipReporting(request))
            {
                return;
            }

            _next?.Process(item);
        }

        private bool SkipReporting(RequestTelemetry request)
        {
            if (request.Success == true
                && (_configuration.Duration == null || request.Duration <= _configuration.Duration)
                && _configuration.Uris.Any(r => request.Url?.AbsoluteUri.Contains(r, StringComparison.OrdinalIgnoreCase) ?? false))
            {
                return true;
            }

            return false;
        }
    }
}
