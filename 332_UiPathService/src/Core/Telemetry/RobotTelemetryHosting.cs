using System.Diagnostics;
using OpenTelemetry;
using OpenTelemetry.Trace;
using UiPath.Robot.Core;
using UiPath.Robot.Core.Telemetry;
using UiPath.Shared;

namespace UiPath.Service.Core.Telemetry;

/// <summary>
/// Listens to the service's telemetry source while the service runs and hands what it records to the
/// default exporter; without an exporter the activities are still recorded, so operations and events
/// are created.
/// </summary>
public sealed class RobotTelemetryHosting : ISingleThreadedHostedService
{
    private TracerProvider _tracerProvider;

    public Task StartAsync(CancellationToken cancellationToken)
    {
        var builder = Sdk.CreateTracerProviderBuilder()
            .AddSource(RobotServiceTelemetry.RobotActivitySource.Name);
        BaseExporter<Activity> exporter = null;
        try
        {
            exporter = TelemetryExporters.CreateDefaultExporter();
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
        if (exporter != null)
        {
            builder.AddProcessor(new BatchActivityExportProcessor(exporter));
        }
        _tracerProvider = builder.Build();
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _tracerProvider?.Dispose();
        _tracerProvider = null;
        return Task.CompletedTask;
    }
}
