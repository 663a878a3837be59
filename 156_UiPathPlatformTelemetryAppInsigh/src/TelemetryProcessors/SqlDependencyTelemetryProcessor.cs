/*
 * Drops SQL dependency calls that succeeded within an optional duration ceiling, and forwards all
 * other telemetry unchanged to the next processor in the chain.
 */
using System;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors
{
    public interface ISqlDependencyTelemetryConfiguration
    {
        TimeSpan? Duration { get; }
    }

    public sealed class SqlDependencyTelemetryProcessor : ITelemetryProcessor
    {
        private readonly ITelemetryProcessor _next;
        private readonly ISqlDependencyTelemetryConfiguration _configuration;

        public SqlDependencyTelemetryProcessor(ITelemetryProcessor next, ISqlDependencyTelemetryConfiguration configuration)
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

            _next?.Process(item);
        }

        private bool SkipReporting(DependencyTelemetry dependency)
        {
            // The type match ignores case, and Success must be exactly true, so null or false
            // results are always kept. When Duration is null, every successful SQL call is
            // dropped. With a 100 ms ceiling, a call taking exactly 100 ms is dropped.
            if (string.Equals(dependency.Type, "SQL", StringComparison.OrdinalIgnoreCase)
                && dependency.Success == true
                && (_configuration.Duration == null || dependency.Duration <= _configuration.Duration))
            {
                return true;
            }

            return false;
        }
    }
}
