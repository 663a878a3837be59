using System;
using System.Collections.Generic;
using UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors;

namespace UiPath.Platform.Telemetry.AspNetCore.Options;

/// <summary>
/// Settings of <see cref="Processors.RequestFilterProcessor"/>: successful requests to one of the
/// listed URIs, within the threshold, are dropped.
/// </summary>
public sealed class RequestFilterOptions : IRequestTelemetryConfiguration
{
    public bool Enabled { get; set; }

    public TimeSpan? DurationThresholdMSecs { get; set; }

    public List<string> UrisToExclude { get; set; } = new();

    TimeSpan? IRequestTelemetryConfiguration.Duration => DurationThresholdMSecs;

    IEnumerable<string> IRequestTelemetryConfiguration.Uris => UrisToExclude ?? new List<string>();
}
