using System;
using System.Threading.Tasks;
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.PartitionState;
using UiPath.Platform.Partition.Move.Workflow.Utils;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Maintenance;

/// <summary>
/// First maintenance step on the source: checks that the partition's data is consistent before the
/// partition is marked as under maintenance.
/// </summary>
public class MaintenanceOnSourceActivity : TaskActivity<BaseArgs, string>
{
    private readonly IUiPathLogger<MaintenanceOnSourceActivity> _logger;
    private readonly TelemetryClient _telemetry;
    private readonly IServiceProvider _serviceProvider;

    public MaintenanceOnSourceActivity(IUiPathLogger<MaintenanceOnSourceActivity> logger, TelemetryClient telemetry, IServiceProvider serviceProvider)
    {
        _logger = logger;
        _telemetry = telemetry;
        _serviceProvider = serviceProvider;
    }

    protected override string Execute(TaskContext context, BaseArgs input)
    {
        throw new NotImplementedException();
    }

    protected override async Task<string> ExecuteAsync(TaskContext context, BaseArgs input)
    {
        using var operation =
            _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(
                nameof(MaintenanceOnSourceActivity), input.TracingOperationId,
                input.TracingParentOperationId);

        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            nameof(MaintenanceOnSourceActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        try
        {
            using var scope = _serviceProvider.CreateScope();
            await scope.ServiceProvider
                .GetRequiredService<IPartitionStateRepository>()
                .ValidatePartitionDataAsync(input.PartitionId, CancellationTokenProvider.Current);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
                nameof(MaintenanceOnSourceActivity).AsNotPii(),
                input.PartitionId.AsNotPii(),
                input.MigrationCorrelationId.AsNotPii());

            throw;
        }

        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            nameof(MaintenanceOnSourceActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        return "ok";
    }
}
