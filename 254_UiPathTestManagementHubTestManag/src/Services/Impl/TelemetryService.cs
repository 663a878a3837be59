using System;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// Tracks a client's custom event through the hub's telemetry: its dimensions are added to the
/// operation, its metrics are tracked by name, then the event itself.
/// </summary>
public class TelemetryService : ITelemetryService
{
    private readonly ITmhTelemetry _telemetry;

    public TelemetryService(ITmhTelemetry telemetry)
    {
        _telemetry = telemetry ?? throw new ArgumentNullException(nameof(telemetry));
    }

    public void TrackEvent(TelemetryEvent telemetryEvent)
    {
        foreach (var dimension in telemetryEvent.CustomDimensions)
        {
            _telemetry.AddCustomDimension(dimension.Key, dimension.Value);
        }

        foreach (var metric in telemetryEvent.CustomMetrics)
        {
            _telemetry.TrackMetric(metric.Key, metric.Value);
        }

        _telemetry.TrackEvent(telemetryEvent.Name);
    }
}
