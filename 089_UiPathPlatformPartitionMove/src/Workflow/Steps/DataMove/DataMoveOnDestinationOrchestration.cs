/*
 * Runs the data-move steps in a fixed order: copy, service-specific step, then success callback.
 * Each step is awaited, so it starts only after the previous one succeeded. If any step fails, the
 * orchestration schedules the fail-fast callback with the error message and then rethrows.
 */
using DurableTask.Core;
using UiPath.Platform.Partition.Move.Workflow.Steps.FailFast;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.DataMove;

public class DataMoveOnDestinationOrchestration : TaskOrchestration<string, DataMoveOnDestinationArgs>
{
    public override async Task<string> RunTask(OrchestrationContext context, DataMoveOnDestinationArgs input)
    {
        try
        {
            await context.ScheduleTask<string>(nameof(DataMoveOnDestinationActivity), String.Empty, input);
            await context.ScheduleTask<string>(nameof(DataMoveOnDestinationServiceSpecificActivity), String.Empty, input);
            await context.ScheduleTask<string>(nameof(DataMoveOnDestinationCallbackActivity), String.Empty, input);

            return "ok";
        }
        catch (Exception ex)
        {
            // The fail-fast input copies the callback URL, the ids and the tracing ids. This sends
            // the failure report to the same endpoint and trace that the success report would have
            // used.
            var failfastInput = new FailFastCallbackArgs
                                {
                                    CallBackUrl = input.CallBackUrl,
                                    MigrationCorrelationId = input.MigrationCorrelationId,
                                    PartitionId = input.PartitionId,
                                    TracingOperationId = input.TracingOperationId,
                                    TracingParentOperationId = input.TracingParentOperationId,
                                    Reason = ex.Message
                                };
            
            await context.ScheduleTask<string>(nameof(FailFastCallbackWithReasonActivity), String.Empty, failfastInput);
            throw;
        }
    }
}
