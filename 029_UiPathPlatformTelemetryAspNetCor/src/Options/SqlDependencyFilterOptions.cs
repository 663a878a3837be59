using System;
using UiPath.Platform.Telemetry.AppInsights.TelemetryProcessors;

namespace UiPath.Platform.Telemetry.AspNetCore.Options;

/// <summary>
/// Settings of <see cref="Processors.SqlDependencyFilterProcessor"/>: successful SQL calls within
/// the threshold are dropped.
/// </summary>
public sealed class SqlDependencyFilterOptions : ISqlDependencyTelemetryConfiguration
{
    public bool Enabled { get; set; }

    public TimeSpan? DurationThresholdMSecs { get; set; }

    TimeSpan? ISqlDependencyTelemetryConfiguration.Duration => DurationThresholdMSecs;
}
