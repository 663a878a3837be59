/*
 * Last step of the rollback. It tells the caller that rollback succeeded by posting a
 * RollbackResponse with Status "completed" and Success true to the callback URL in the input. The
 * call runs inside a request telemetry operation linked to the input's tracing ids and is logged
 * at start, finish and failure. A failed post is rethrown, which sends
 * RollbackOnDestinationOrchestration down its fail-fast path instead of completing.
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using Microsoft.ApplicationInsights;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.MoveServiceClient;
using UiPath.Platform.Partition.Move.Workflow.Dto;
using static UiPath.Platform.Logging.Abstractions.LoggerExtensions;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Rollback;

public class RollbackOnDestinationCallbackActivity : TaskActivity<BaseArgs, string>
{
    private readonly IUiPathLogger<RollbackOnDestinationCallbackActivity> _logger;
    private readonly IMoveServiceClient _moveServiceClient;
    private readonly TelemetryClient _telemetry;

    public RollbackOnDestinationCallbackActivity(IUiPathLogger<RollbackOnDestinationCallbackActivity> logger,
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
        // The using declaration keeps the telemetry operation open until the method returns or
        // throws, so it also covers the callback's duration.
        using var operation = _telemetry.StartOperation<Microsoft.ApplicationInsights.DataContracts.RequestTelemetry>(nameof(RollbackOnDestinationCallbackActivity), input.TracingOperationId, input.TracingParentOperationId);
        _logger.LogInformation("Starting executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            "RollbackOnDestinationCallbackActivity".AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());
        
        try
        {
            // Success is fixed at true because the orchestration schedules this step only after
            // the data cleanup, state cleanup and service-specific steps have all returned without
            // throwing.
            await _moveServiceClient.CallBackAsync(input.CallBackUrl, 
                new RollbackResponse()
                {
                    Status = "completed",
                    Success = true
                },
                default);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "Something went wrong while executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
                "RollbackOnDestinationCallbackActivity".AsNotPii(),
                input.PartitionId.AsNotPii(),
                input.MigrationCorrelationId.AsNotPii());
            // Rethrowing means a caller that was never told about success then receives the
            // fail-fast callback.
            throw;
        }

        _logger.LogInformation("Finished executing activity={0} for PartitionId={1} and MigrationCorrelationId={2}",
            "RollbackOnDestinationCallbackActivity".AsNotPii(),
            input.PartitionId.AsNotPii(),
            input.MigrationCorrelationId.AsNotPii());

        return "ok";
    }
}
