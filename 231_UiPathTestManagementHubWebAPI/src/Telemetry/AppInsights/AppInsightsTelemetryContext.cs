/*
 * Mutable bag of per-request telemetry data: a nullable success flag, a type, and string
 * properties and numeric metrics. Each dictionary is created once per instance and can only be
 * edited, never replaced.
 */
using System.Collections.Generic;

using UiPath.Platform.Telemetry;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.Interfaces;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights
{
    public class AppInsightsTelemetryContext : IAppInsightsContext, ITelemetryContext
    {
        public bool? Success { get; set; }
        public string Type { get; set; }
        public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
        public IDictionary<string, double> Metrics { get; } = new Dictionary<string, double>();
    }
}
