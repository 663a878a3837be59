/*
 * Runs the destination rollback as four activities in a fixed order, each awaited before the next
 * starts and each given the same BaseArgs: data cleanup, partition-state cleanup, the
 * service-specific step, then the success callback. If any step throws, the later steps are
 * skipped. The orchestration then schedules a fail-fast callback carrying the exception message
 * and rethrows, so the orchestration itself ends failed.
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using UiPath.Platform.Partition.Move.Workflow.Steps.FailFast;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Rollback;

public class RollbackOnDestinationOrchestration : TaskOrchestration<string, BaseArgs, string, string>
{   
    public override async Task<string> RunTask(OrchestrationContext context, BaseArgs input)
    {
        try
        {
            // Activities are scheduled by type name with an empty version, so each must be
            // registered under exactly that name and version.
            await context.ScheduleTask<string>(nameof(RollbackOnDestinationActivity), string.Empty, input);
            await context.ScheduleTask<string>(nameof(RollbackOnDestinationCleanStateActivity), string.Empty, input);
            await context.ScheduleTask<string>(nameof(RollbackOnDestinationServiceSpecificActivity), string.Empty, input);
            await context.ScheduleTask<string>(nameof(RollbackOnDestinationCallbackActivity), string.Empty, input);
            return "ok";
        }
        catch (Exception ex)
        {
            var failFastArgs = new FailFastCallbackArgs {
                CallBackUrl = input.CallBackUrl,
                MigrationCorrelationId = input.MigrationCorrelationId,
                PartitionId = input.PartitionId,
                TracingOperationId = input.TracingOperationId,
                TracingParentOperationId = input.TracingParentOperationId,
                Reason = ex.Message
            };

            await context.ScheduleTask<string>("FailFastCallbackWithReasonActivity", string.Empty, failFastArgs);
            
            // The rethrow comes after the fail-fast callback, so the orchestration is marked
            // failed even when that notification succeeds.
            throw;
        }
    }
}
