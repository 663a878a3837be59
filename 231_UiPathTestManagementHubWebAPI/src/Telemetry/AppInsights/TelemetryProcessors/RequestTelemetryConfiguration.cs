/*
 * Holds request telemetry settings exposed through IRequestTelemetryConfiguration: an optional
 * duration and a list of URIs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.TelemetryProcessors
{
    public class RequestTelemetryConfiguration : IRequestTelemetryConfiguration
    {
        public TimeSpan? Duration { get; set; }
        /// <summary>
        /// Starts as an empty sequence rather than null, so enumerating it needs no null check.
        /// </summary>
        public IEnumerable<string> Uris { get; set; } = Enumerable.Empty<string>();
    }
}
