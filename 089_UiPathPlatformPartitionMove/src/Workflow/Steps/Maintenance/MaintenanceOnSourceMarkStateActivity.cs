/*
 * Records in the partition state store that the partition is in the "Maintenance" state. Each run
 * resolves the repository from a new dependency-injection scope, so scoped services are created
 * for that run only and are disposed when the try block ends. The same tracing and logging wrapper
 * as the other activities surrounds the call, and a repository failure is logged and rethrown.
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.PartitionState;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Maintenance;

public class MaintenanceOnSourceMarkStateActivity : TaskActivity<BaseArgs, string>
{
    private readonly IUiPathLogger<MaintenanceOnSourceMarkStateActivity> _logger;
    private readonly TelemetryClient _telemetry;
    /// <summary>
    /// This is the root provider; it is used only to open one scope per execution.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;

    public MaintenanceOnSourceMarkStateActivity(IUiPathLogger<MaintenanceOnSourceMarkStateActivity> logger, TelemetryClient telemetry, IServiceProvider serviceProvider)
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
                nameof(MaintenanceOnSourceMarkStateActivity), input.TracingOperationId,
                input.TracingParentOperationId);

        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            nameof(MaintenanceOnSourceMarkStateActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());
        
        try
        {
            // The scope is declared inside the try, so it is disposed before either the error log
            // or the success log runs.
            using var scope = _serviceProvider.CreateScope();
            // "Maintenance" is the literal state name written for input.PartitionId. Any
            // repository exception goes to the catch below.
            await scope.ServiceProvider
                .GetRequiredService<IPartitionStateRepository>()
                .MarkStateAsync(input.PartitionId, "Maintenance");

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
                nameof(MaintenanceOnSourceMarkStateActivity).AsNotPii(),
                input.PartitionId.AsNotPii(),
                input.MigrationCorrelationId.AsNotPii());

            // Rethrowing makes the orchestration skip the success callback and send the failure
            // callback instead.
            throw;
        }
        
        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            nameof(MaintenanceOnSourceMarkStateActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        return "ok";
    }
}
