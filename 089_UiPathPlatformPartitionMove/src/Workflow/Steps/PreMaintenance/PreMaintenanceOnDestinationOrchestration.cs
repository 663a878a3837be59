/*
 * Runs the destination pre-maintenance move and then its success callback, awaiting each, so the
 * callback is sent only after the move activity completes. If either step fails, it copies the
 * callback URL, ids and tracing ids from the input, uses the exception message as the reason,
 * schedules the failure callback, and rethrows so the orchestration fails.
 */
using System;
using System.Threading.Tasks;
using DurableTask.Core;
using UiPath.Platform.Partition.Move.Workflow.Dto;
using UiPath.Platform.Partition.Move.Workflow.Steps.FailFast;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.PreMaintenance;

public class PreMaintenanceOnDestinationOrchestration : TaskOrchestration<string, PreMaintenanceOnDestinationArgs, string, string>
{
    public override async Task<string> RunTask(OrchestrationContext context, PreMaintenanceOnDestinationArgs input)
    {
        try
        {
            await context.ScheduleTask<string>(nameof(PreMaintenanceOnDestinationActivity), string.Empty, input);

            await context.ScheduleTask<string>(nameof(PreMaintenanceOnDestinationCallbackActivity), string.Empty, input);

            return "ok";
        }
        catch (Exception ex)
        {
            // Scale unit ids, the checksum and the peer properties are not copied, because the
            // failure callback uses only the base fields and the reason.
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

            throw;
        }
    }
}
