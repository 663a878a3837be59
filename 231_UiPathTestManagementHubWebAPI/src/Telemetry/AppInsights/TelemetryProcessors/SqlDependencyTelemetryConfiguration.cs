/*
 * Holds an optional duration for SQL dependency telemetry, exposed through
 * ISqlDependencyTelemetryConfiguration, where null means no value is set.
 */
using System;
using UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.TelemetryProcessors
{
    public class SqlDependencyTelemetryConfiguration : ISqlDependencyTelemetryConfiguration
    {
        public TimeSpan? Duration { get; set; }
    }
}
