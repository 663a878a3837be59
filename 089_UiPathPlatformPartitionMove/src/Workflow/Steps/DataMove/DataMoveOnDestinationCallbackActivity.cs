/*
 * Reports the end of a successful data move by posting a fixed success response to the callback
 * URL carried in the input. The orchestration schedules it last, so it is reached only after the
 * copy and the service-specific step have both finished. The call is wrapped in request telemetry
 * tied to the caller's trace, with start, failure and finish logged. A failed call is logged and
 * rethrown so the orchestration can fall back to its fail-fast callback.
 */
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.MoveServiceClient;
using UiPath.Platform.Partition.Move.Workflow.Dto;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.DataMove;

public class DataMoveOnDestinationCallbackActivity : TaskActivity<DataMoveOnDestinationArgs, string>
{
    private readonly IUiPathLogger<DataMoveOnDestinationCallbackActivity> _logger;
    private readonly IMoveServiceClient _moveServiceClient;
    private readonly TelemetryClient _telemetry;

    public DataMoveOnDestinationCallbackActivity(IUiPathLogger<DataMoveOnDestinationCallbackActivity> logger, IMoveServiceClient moveServiceClient, TelemetryClient telemetry)
    {
        _logger = logger;
        _moveServiceClient = moveServiceClient;
        _telemetry = telemetry;
    }

    protected override string Execute(TaskContext context, DataMoveOnDestinationArgs input)
    {
        throw new NotImplementedException();
    }

    protected override async Task<string> ExecuteAsync(TaskContext context, DataMoveOnDestinationArgs input)
    {
        using var _ = _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(nameof(DataMoveOnDestinationCallbackActivity), input.TracingOperationId, input.TracingParentOperationId);

        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DataMoveOnDestinationCallbackActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());

        try
        {
            // Every field of the response is a constant: status "completed", Success true and the
            // checksum literal. Nothing from the move result reaches the caller.
            await _moveServiceClient.CallBackAsync(input.CallBackUrl, new DataMoveResponse
                                                                      {
                                                                          Status = "completed", 
                                                                          DataVerificationCheckSum = "ok-sql-acid", 
                                                                          Success = true
                                                                      });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DataMoveOnDestinationCallbackActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());
            // Rethrowing makes the durable task fail, and the orchestration turns that into a
            // fail-fast callback carrying the exception message.
            throw;
        }

        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}", nameof(DataMoveOnDestinationCallbackActivity).AsNotPii(), input.PartitionId.AsNotPii(), input.MigrationCorrelationId.AsNotPii());

        return "ok";
    }
}
