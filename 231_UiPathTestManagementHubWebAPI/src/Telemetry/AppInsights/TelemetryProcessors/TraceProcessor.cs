/*
 * Drops trace telemetry whose message is blank or contains any configured excluded text, ignoring
 * case. All other items pass to the next processor.
 */
using System;
using System.Linq;

using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.TelemetryProcessors
{
    public class TmhTraceProcessor : ITelemetryProcessor
    {
        private readonly ITelemetryProcessor _next;
        private readonly TmhTraceProcessorConfiguration _configuration;

        public TmhTraceProcessor(ITelemetryProcessor next, TmhTraceProcessorConfiguration processorConfiguration)
        {
            _next = next;
            _configuration = processorConfiguration;
        }

        public void Process(ITelemetry item)
        {
            if (item is TraceTelemetry traceTelemetry)
            {
                if (SkipReporting(traceTelemetry))
                    return;
            }

            _next?.Process(item);
        }

        private bool SkipReporting(TraceTelemetry traceTelemetry)
        {
            var excludeTelemetry = false;

            // A blank message is always dropped, even when no exclusions are configured.
            // Otherwise, with ExcludedTraces set to ["heartbeat"], "Sending HEARTBEAT ok" is
            // dropped.
            if (string.IsNullOrWhiteSpace(traceTelemetry.Message))
            {
                excludeTelemetry = true;
            } else if(_configuration.ExcludedTraces?.Any(excludedTrace => traceTelemetry.Message.Contains(excludedTrace, StringComparison.OrdinalIgnoreCase)) == true)
            {
                excludeTelemetry = true;
            }

            return excludeTelemetry;
        }
    }

    /// <summary>
    /// With ExcludedTraces null, only blank trace messages are dropped.
    /// </summary>
    public class TmhTraceProcessorConfiguration
    {
        public string[] ExcludedTraces { get; set; }
    }
}
