/*
 * Notifies the caller, through its callback URL, that the destination pre-maintenance data move
 * completed, sending a data-move response with a fixed verification checksum. It is the second
 * step of the pre-maintenance orchestration, so it runs only after the move activity has returned.
 * Tracing and logging follow the shared activity pattern. A failed callback is logged and
 * rethrown, so the orchestration sends its failure callback instead.
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.MoveServiceClient;
using UiPath.Platform.Partition.Move.Workflow.Dto;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.PreMaintenance;

public class PreMaintenanceOnDestinationCallbackActivity : TaskActivity<PreMaintenanceOnDestinationArgs, string>
{
    private readonly IUiPathLogger<PreMaintenanceOnDestinationCallbackActivity> _logger;
    private readonly IMoveServiceClient _moveServiceClient;
    private readonly TelemetryClient _telemetry;

    public PreMaintenanceOnDestinationCallbackActivity(IUiPathLogger<PreMaintenanceOnDestinationCallbackActivity> logger, IMoveServiceClient moveServiceClient, TelemetryClient telemetry)
    {
        _logger = logger;
        _moveServiceClient = moveServiceClient;
        _telemetry = telemetry;
    }
    /// <summary>
    /// The runtime calls the asynchronous override; this synchronous entry throws if it is called.
    /// </summary>
    protected override string Execute(TaskContext context, PreMaintenanceOnDestinationArgs input)
    {
        throw new NotImplementedException();
    }

    protected override async Task<string> ExecuteAsync(TaskContext context, PreMaintenanceOnDestinationArgs input)
    {
        using var operation =
            _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(
                nameof(PreMaintenanceOnDestinationCallbackActivity), input.TracingOperationId,
                input.TracingParentOperationId);

        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            nameof(PreMaintenanceOnDestinationCallbackActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());
        
        try
        {
            // The null-forgiving operator only silences the nullable warning; a null URL is still
            // passed to the client. DataVerificationCheckSum is the constant "ok-sql-acid" and is
            // not computed from the moved data.
            await _moveServiceClient.CallBackAsync(input.CallBackUrl!, new DataMoveResponse
            {
                Status = "completed",
                DataVerificationCheckSum = "ok-sql-acid",
                Success = true
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
                nameof(PreMaintenanceOnDestinationCallbackActivity).AsNotPii(),
                input.PartitionId.AsNotPii(),
                input.MigrationCorrelationId.AsNotPii());

            // Rethrowing keeps the original exception, and the orchestration's catch turns it into
            // a failure callback.
            throw;
        }
        
        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            nameof(PreMaintenanceOnDestinationCallbackActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        // The orchestration awaits this result but does not read it.
        return "ok";
    }

   
}
