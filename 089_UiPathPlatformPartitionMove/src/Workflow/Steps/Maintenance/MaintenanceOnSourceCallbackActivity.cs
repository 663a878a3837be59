/*
 * Tells the caller, through its callback URL, that the source maintenance step succeeded. In the
 * maintenance orchestration it runs last, after the maintenance activity and the state marking, so
 * there the success response is sent only once both earlier steps have completed. Telemetry is
 * scoped to the input's tracing ids, and the start, finish and any failure are logged with the
 * partition and correlation ids. A failing callback is rethrown.
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.MoveServiceClient;
using UiPath.Platform.Partition.Move.Workflow.Dto;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Maintenance;

public class MaintenanceOnSourceCallbackActivity : TaskActivity<BaseArgs, string>
{
    private readonly IUiPathLogger<MaintenanceOnSourceCallbackActivity> _logger;
    private readonly IMoveServiceClient _moveServiceClient;
    private readonly TelemetryClient _telemetry;

    public MaintenanceOnSourceCallbackActivity(IUiPathLogger<MaintenanceOnSourceCallbackActivity> logger, IMoveServiceClient moveServiceClient, TelemetryClient telemetry)
    {
        _logger = logger;
        _moveServiceClient = moveServiceClient;
        _telemetry = telemetry;
    }
    /// <summary>
    /// The runtime calls the asynchronous override; this synchronous entry throws if it is called.
    /// </summary>
    protected override string Execute(TaskContext context, BaseArgs input)
    {
        throw new NotImplementedException();
    }

    protected override async Task<string> ExecuteAsync(TaskContext context, BaseArgs input)
    {
        using var operation =
            _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(
                nameof(MaintenanceOnSourceCallbackActivity), input.TracingOperationId,
                input.TracingParentOperationId);

        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            nameof(MaintenanceOnSourceCallbackActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());
        
        try
        {
            // No Reason is set here, unlike in the failure callback; Success true with status
            // "completed" tells the caller the step passed.
            await _moveServiceClient.CallBackAsync(input.CallBackUrl, new MaintenanceModeResponse
            {
                Status = "completed",
                Success = true
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
                nameof(MaintenanceOnSourceCallbackActivity).AsNotPii(),
                input.PartitionId.AsNotPii(),
                input.MigrationCorrelationId.AsNotPii());

            // A failure here reaches the orchestration's catch, which then posts the failure
            // callback to the same URL.
            throw;
        }
        
        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            nameof(MaintenanceOnSourceCallbackActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        // The orchestration awaits this result but does not read it.
        return "ok";
    }
}
