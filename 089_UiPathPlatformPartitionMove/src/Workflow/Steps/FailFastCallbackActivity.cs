/*
 * Reports a failed outcome to the caller by posting a MaintenanceModeResponse with Status
 * "completed" and Success false to the callback URL given in the input. The post goes through
 * IMoveServiceClient inside an Application Insights request operation whose operation and parent
 * ids come from the input, so the telemetry joins the caller's trace. Start, finish and failure
 * are logged with the partition id and migration correlation id. A failed callback is logged and
 * rethrown. A successful one returns "ok".
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.MoveServiceClient;
using UiPath.Platform.Partition.Move.Workflow.Dto;
using static UiPath.Platform.Logging.Abstractions.LoggerExtensions;

namespace UiPath.Platform.Partition.Move.Workflow.Steps;

public class FailFastCallbackActivity : TaskActivity<BaseArgs, string>
{
    private readonly IUiPathLogger<FailFastCallbackActivity> _logger;
    private readonly IMoveServiceClient _moveServiceClient;
    private readonly TelemetryClient _telemetry;

    public FailFastCallbackActivity(IUiPathLogger<FailFastCallbackActivity> logger,
        IMoveServiceClient moveServiceClient,
        TelemetryClient telemetry)
    {
        _logger = logger;
        _moveServiceClient = moveServiceClient;
        _telemetry = telemetry;
    }

    protected override string Execute(TaskContext context, BaseArgs input)
    {
        throw new NotImplementedException();
    }

    protected override async Task<string> ExecuteAsync(TaskContext context, BaseArgs input)
    {
        // The operation is disposed when the method exits, so the request telemetry is stopped and
        // sent on both the success path and the rethrow path.
        using var operation = _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(nameof(FailFastCallbackActivity), input.TracingOperationId, input.TracingParentOperationId);
        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            "FailFastCallbackActivity".AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        try
        {
            // Passing default means no cancellation token reaches this callback, whatever
            // CancellationTokenProvider holds for the flow.
            await _moveServiceClient.CallBackAsync(input.CallBackUrl,
                new MaintenanceModeResponse()
                {
                    Status = "completed",
                    Success = false
                },
                default);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
                "FailFastCallbackActivity".AsNotPii(),
                input.PartitionId.AsNotPii(),
                input.MigrationCorrelationId.AsNotPii());
            // A bare throw keeps the original stack trace, and DurableTask then records this
            // activity as failed.
            throw;
        }

        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            "FailFastCallbackActivity".AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        return "ok";
    }
}
