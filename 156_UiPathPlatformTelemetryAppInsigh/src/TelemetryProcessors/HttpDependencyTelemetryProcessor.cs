/*
 * Drops successful, fast HTTP dependency calls from an Application Insights processor chain and
 * passes every other item to the next processor. The configuration supplies the duration ceiling
 * and the substrings that keep a call reported.
 */
using System;
using System.Linq;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors
{
    public interface IHttpDependencyTelemetryConfiguration
    {
        TimeSpan? Duration { get; }
        System.Collections.Generic.IEnumerable<string> ExcludedUris { get; }
    }

    public sealed class HttpDependencyTelemetryProcessor : ITelemetryProcessor
    {
        private readonly ITelemetryProcessor _next;
        private readonly IHttpDependencyTelemetryConfiguration _configuration;

        public HttpDependencyTelemetryProcessor(ITelemetryProcessor next, IHttpDependencyTelemetryConfiguration configuration)
        {
            _next = next;
            _configuration = configuration;
        }

        public void Process(ITelemetry item)
        {
            if (item is DependencyTelemetry dependency && SkipReporting(dependency))
            {
                return;
            }

            // With no next processor the item simply goes no further.
            _next?.Process(item);
        }

        private bool SkipReporting(DependencyTelemetry dependency)
        {
            // A call is dropped only if all hold: type HTTP in any case, Success exactly true,
            // duration within the ceiling (or no ceiling), and Data containing none of the
            // ExcludedUris. A null ExcludedUris makes the last test false, so nothing is dropped.
            // With a 200 ms ceiling, a 150 ms call is dropped and a 250 ms call is kept.
            if (string.Equals(dependency.Type, "HTTP", StringComparison.OrdinalIgnoreCase)
                && dependency.Success == true
                && (_configuration.Duration == null || dependency.Duration <= _configuration.Duration)
                && _configuration.ExcludedUris?.Any(t => dependency.Data?.Contains(t, StringComparison.OrdinalIgnoreCase) ?? false) == false)
            {
                return true;
            }

            return false;
        }
    }
}
