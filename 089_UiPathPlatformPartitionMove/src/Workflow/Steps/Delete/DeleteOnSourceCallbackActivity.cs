/*
 * Tells the caller that a source-side delete finished by posting a fixed success response to the
 * input's callback URL. The delete orchestration schedules it last, after the cleanup, the
 * service-specific step and the change to state "Deleted" have all succeeded. The call runs inside
 * request telemetry joined to the caller's trace. A failure is logged and rethrown so the
 * orchestration sends its fail-fast callback instead.
 */
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.MoveServiceClient;
using UiPath.Platform.Partition.Move.Workflow.Dto;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Delete;

public class DeleteOnSourceCallbackActivity : TaskActivity<BaseArgs, string>
{
    private readonly IUiPathLogger<DeleteOnSourceCallbackActivity> _logger;
    private readonly IMoveServiceClient _moveServiceClient;
    private readonly TelemetryClient _telemetry;

    public DeleteOnSourceCallbackActivity(IUiPathLogger<DeleteOnSourceCallbackActivity> logger, IMoveServiceClient moveServiceClient, TelemetryClient telemetry)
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
        // Both tracing ids come from the input, so every step of one orchestration reports under
        // the same parent operation.
        using var _ = _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(nameof(DeleteOnSourceCallbackActivity), input.TracingOperationId, input.TracingParentOperationId);

        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DeleteOnSourceCallbackActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());

        try
        {
            // Unlike the data-move callback, this response carries no checksum, only status
            // "completed" and Success true.
            await _moveServiceClient.CallBackAsync(input.CallBackUrl, new DeleteResponse
                                                                      {
                                                                          Status = "completed",
                                                                          Success = true
                                                                      });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DeleteOnSourceCallbackActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());
            // Without the rethrow, the step would count as done and the orchestration would return
            // "ok" even though no report reached the caller.
            throw;
        }

        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DeleteOnSourceCallbackActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());

        return "ok";
    }
}
