/*
 * Reports a failed step to the caller's callback URL by posting a response through the move
 * service client that is marked completed but unsuccessful and carries the given reason. The
 * asynchronous path opens a request telemetry operation tied to the input's tracing ids, logs the
 * start, makes the call and logs the finish. A failing call is logged and rethrown, so the
 * orchestration that scheduled it sees the failure.
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.MoveServiceClient;
using UiPath.Platform.Partition.Move.Workflow.Dto;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.FailFast;

public class FailFastCallbackWithReasonActivity : TaskActivity<FailFastCallbackArgs, string>
{
    private readonly IUiPathLogger<FailFastCallbackWithReasonActivity> _logger;
    private readonly IMoveServiceClient _moveServiceClient;
    private readonly TelemetryClient _telemetry;

    public FailFastCallbackWithReasonActivity(IUiPathLogger<FailFastCallbackWithReasonActivity> logger, 
        IMoveServiceClient moveServiceClient, TelemetryClient telemetry)
    {
        _logger = logger;
        _moveServiceClient = moveServiceClient;
        _telemetry = telemetry;
    }
    /// <summary>
    /// Only the asynchronous override does the work; this synchronous entry throws if it is called.
    /// </summary>
    protected override string Execute(TaskContext context, FailFastCallbackArgs input)
    {
        throw new NotImplementedException();
    }

    protected override async Task<string> ExecuteAsync(TaskContext context, FailFastCallbackArgs input)
    {
        // The using declaration keeps the operation open for the whole method, so the logs and the
        // callback below run under the parent operation ids carried in the input.
        using var operation =
            _telemetry.StartOperation<RequestTelemetry>(
                nameof(FailFastCallbackWithReasonActivity), input.TracingOperationId,
                input.TracingParentOperationId);

        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            nameof(FailFastCallbackWithReasonActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());
        
        try
        {
            // Status is "completed" while Success is false; the orchestrations fill Reason from
            // the caught exception's message.
            await _moveServiceClient.CallBackAsync(input.CallBackUrl, new MaintenanceModeResponse
            {
                Status = "completed",
                Success = false,
                Reason = input.Reason
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
                nameof(FailFastCallbackWithReasonActivity).AsNotPii(),
                input.PartitionId.AsNotPii(),
                input.MigrationCorrelationId.AsNotPii());

            // Rethrowing fails the activity; in the orchestrations shown, this exception then
            // replaces the one they were about to rethrow.
            throw;
        }
        
        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            nameof(FailFastCallbackWithReasonActivity).AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        return "ok";
    }
}
