/*
 * Holds text dimensions and numeric metrics for one telemetry event. Both dictionaries start empty
 * and are get-only, so callers fill them rather than replace them.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.WebApiCommon.Telemetry;

public class TelemetryEventData
{
    public Dictionary<string, string> CustomDimensions { get; } = new Dictionary<string, string>();
    public Dictionary<string, double> CustomMetrics { get; } = new Dictionary<string, double>();
}
