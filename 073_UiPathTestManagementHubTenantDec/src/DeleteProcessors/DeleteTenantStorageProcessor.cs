/*
 * Deletes the tenant's storage folder, the second step of the decommission chain. Process marks
 * the job as processing and opens its own DI scope to resolve the attachment service. It then
 * deletes the folder for the job's tenant id, times the call, and writes a decommission log entry
 * while that scope is still open. Errors are logged with their details and rethrown, so the
 * background task handler can record the job as Failed and skip the steps after this one.
 */
using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces;
using UiPath.TestManagementHub.TenantDecommission.Persistence;
using UiPath.TestManagementHub.Common.Extensions;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.TenantDecommission.DeleteProcessors
{
    /// <summary>
    /// Needs only the utilities bundle. The attachment service is not injected; it is resolved for
    /// each call from a fresh scope.
    /// </summary>
    public class DeleteTenantStorageProcessor(ITenantDecommissionUtilities<DeleteTenantStorageProcessor> utilities)
        : TenantDecommissionProcessorBase<DeleteTenantStorageProcessor>(utilities), ITenantDecommissionProcessor<DeleteTenantStorageProcessor>
    {
        protected override string DecommissionStepName => nameof(DeleteTenantStorageProcessor);

        public async Task Process(TenantDecommissionJobDto jobDto, TenantDecommissionBackgroundTaskContext migrationTaskContext)
        {
            Logger.LogInformation("{TenantDecommissionStepName} started, TenantDecommissionJob: {Job}.", DecommissionStepName, JsonConvert.SerializeObject(jobDto));

            await TenantDecommissionJobService.UpdateJobAsync(new UpdateTenantDecommissionJob() { Id = jobDto.Id, Status = Abstractions.Enums.TenantDecommissionJobStatus.Processing });

            try
            {
                // The scope wraps both the delete and the log write, and is disposed once both
                // finish or one throws.
                using (var scope = ServiceScopeFactory.CreateScope())
                {
                    var scopedAttachmentService = scope.ServiceProvider.GetRequiredService<IAttachmentService>();
                    var executionStarted = DateTime.UtcNow;
                    await scopedAttachmentService.DeleteTenantFolderAsync(jobDto.TenantId);
                    var executionFinished = DateTime.UtcNow;

                    // One log entry is written for the whole folder, so RowCount is 1 whatever the
                    // folder held.
                    var createLogCommand = new CreateTenantDecommissionLog
                    {
                        ExecutionFinished = executionFinished,
                        ExecutionStarted = executionStarted,
                        ObjectName = "TenantStorageFolder",
                        ProcessorName = DecommissionStepName,
                        RowCount = 1,
                        TenantDecommissionJobId = jobDto.Id,
                        TenantId = jobDto.TenantId
                    };

                    // The log is created only after the delete returns, so a failed delete leaves
                    // no log entry for this step.
                    await TenantDecommissionLogService.CreateLogAsync(createLogCommand);
                }
            }
            catch (Exception ex)
            {
                // The full exception and its details, with the 5,000 limit passed, both go to the
                // log before the exception is rethrown.
                Logger.LogError(ex, "Error in {TenantDecommissionStepName}, Error: {Error}", DecommissionStepName, ex.GetDetails(MigrationConfig.MaxSizeVeryLargeString));
                throw;
            }

            Logger.LogInformation("{TenantDecommissionStepName} finished, TenantDecommissionJob: {Job}.", DecommissionStepName, JsonConvert.SerializeObject(jobDto));
        }
    }
}
