using System.Collections.Generic;

namespace UiPath.Platform.Telemetry.AspNetCore;

/// <summary>
/// The request's telemetry context: properties and metrics that the telemetry initializer copies onto each item.
/// </summary>
public sealed class TelemetryContext : ITelemetryContext
{
    public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();

    public IDictionary<string, double> Metrics { get; } = new Dictionary<string, double>();
}
