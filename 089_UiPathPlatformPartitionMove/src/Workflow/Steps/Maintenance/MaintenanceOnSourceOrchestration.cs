/*
 * Runs the source maintenance steps in strict order: the maintenance activity, then the state
 * marking, then the success callback. Each call is awaited, so a step starts only after the
 * previous one has completed. If any step throws, the orchestration schedules the failure callback
 * with the exception message and rethrows.
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using UiPath.Platform.Partition.Move.Workflow.Dto;
using UiPath.Platform.Partition.Move.Workflow.Steps.FailFast;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Maintenance;

public class MaintenanceOnSourceOrchestration : TaskOrchestration<string, BaseArgs, string, string>
{
    public override async Task<string> RunTask(OrchestrationContext context, BaseArgs input)
    {
        try
        {
            // Activities are scheduled by class name with an empty version, so each must be
            // registered under exactly that name.
            await context.ScheduleTask<string>(nameof(MaintenanceOnSourceActivity), string.Empty, input);
            
            await context.ScheduleTask<string>(nameof(MaintenanceOnSourceMarkStateActivity), string.Empty, input);

            await context.ScheduleTask<string>(nameof(MaintenanceOnSourceCallbackActivity), string.Empty, input);
            
            return "ok";
        }
        catch (Exception ex)
        {
            var args = new FailFastCallbackArgs
            {
                CallBackUrl = input.CallBackUrl,
                MigrationCorrelationId = input.MigrationCorrelationId,
                PartitionId = input.PartitionId,
                TracingOperationId = input.TracingOperationId,
                TracingParentOperationId = input.TracingParentOperationId,
                Reason = ex.Message
            };

            await context.ScheduleTask<string>(nameof(FailFastCallbackWithReasonActivity), string.Empty, args);

            // The rethrow after the failure callback makes the orchestration still end as failed.
            throw;
        }
    }
}
