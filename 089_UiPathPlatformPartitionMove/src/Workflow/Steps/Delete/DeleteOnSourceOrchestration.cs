/*
 * Runs the source-side delete as four steps in strict order: clean the data, run the
 * service-specific step, mark the partition "Deleted", then post the success callback. Each step
 * is awaited, so a failure stops all later steps. As a result, the partition is marked only after
 * the cleanup has succeeded.
 */
using DurableTask.Core;
using UiPath.Platform.Partition.Move.Workflow.Steps.FailFast;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Delete;

public class DeleteOnSourceOrchestration : TaskOrchestration<string, BaseArgs>
{
    public override async Task<string> RunTask(OrchestrationContext context, BaseArgs input)
    {
        try
        {
            await context.ScheduleTask<string>(nameof(DeleteOnSourceActivity), String.Empty, input);
            await context.ScheduleTask<string>(nameof(DeleteOnSourceServiceSpecificActivity), String.Empty, input);
            await context.ScheduleTask<string>(nameof(DeleteOnSourceMarkStateActivity), String.Empty, input);
            await context.ScheduleTask<string>(nameof(DeleteOnSourceCallbackActivity), String.Empty, input);

            return "ok";
        }
        catch (Exception ex)
        {
            // On any failure, the fail-fast callback is sent with the exception message, and the
            // rethrow then fails the orchestration. If that callback task fails too, its error
            // replaces the original one.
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
