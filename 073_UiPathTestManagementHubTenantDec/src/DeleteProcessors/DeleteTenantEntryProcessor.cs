/*
 * Deletes the tenant's row from the tmcore Tenants table. It is the last step of the decommission
 * chain. Process marks the job as processing, runs a single DELETE statement over the connection
 * string of the test-management DbContext, and times it. It then writes a decommission log entry
 * with the start and finish times. On failure the exception is logged and rethrown, which lets the
 * background task handler mark the whole job Failed.
 */
using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces;
using UiPath.TestManagementHub.TenantDecommission.Persistence;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.Common.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TenantDecommission.DeleteProcessors
{
    /// <summary>
    /// Receives the shared utilities bundle, typed for this processor, and the DbContext whose
    /// connection string the delete runs against.
    /// </summary>
    public class DeleteTenantEntryProcessor(ITenantDecommissionUtilities<DeleteTenantEntryProcessor> utilities, TestManagementDbContext testManagementDbContext)
        : TenantDecommissionProcessorBase<DeleteTenantEntryProcessor>(utilities), ITenantDecommissionProcessor<DeleteTenantEntryProcessor>
    {
        private readonly TestManagementDbContext _testManagementDbContext = testManagementDbContext;

        protected override string DecommissionStepName => nameof(DeleteTenantEntryProcessor);

        public async Task Process(TenantDecommissionJobDto jobDto, TenantDecommissionBackgroundTaskContext migrationTaskContext)
        {
            Logger.LogInformation("{TenantDecommissionStepName} started, TenantDecommissionJob: {Job}.", DecommissionStepName, JsonConvert.SerializeObject(jobDto));

            // Every processor writes Processing again when it starts. Only Id and Status are set
            // on the command.
            await TenantDecommissionJobService.UpdateJobAsync(new UpdateTenantDecommissionJob() { Id = jobDto.Id, Status = Abstractions.Enums.TenantDecommissionJobStatus.Processing });

            try
            {
                var tenantId = $"{jobDto.TenantId}".Replace("'", "''");
                var queryToExecute = $"DELETE FROM [tmcore].[Tenants] Where [Id] = '{tenantId}';";

                var executionStarted = DateTime.UtcNow;
                // The statement runs through the shared SQL helper rather than through EF, so no
                // tracked entities or change tracking are involved.
                await TenantDecommissionUtilities.SqlHelper.ExecuteNonQueryAsync(_testManagementDbContext.Database.GetConnectionString(), queryToExecute);
                var executionFinished = DateTime.UtcNow;

                // RowCount is recorded as 1 without reading the affected-row count from the query.
                var createLogCommand = new CreateTenantDecommissionLog
                {
                    ExecutionFinished = executionFinished,
                    ExecutionStarted = executionStarted,
                    ObjectName = "TenantEntryInTMCore.Tenants",
                    ProcessorName = DecommissionStepName,
                    RowCount = 1,
                    TenantDecommissionJobId = jobDto.Id,
                    TenantId = jobDto.TenantId
                };

                await TenantDecommissionLogService.CreateLogAsync(createLogCommand);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error in {TenantDecommissionStepName}, Error: {Error}", DecommissionStepName, ex.GetDetails(MigrationConfig.MaxSizeVeryLargeString));
                // Rethrowing keeps the original stack trace and hands the failure to the handler's
                // catch block, which stops the remaining steps.
                throw;
            }

            Logger.LogInformation("{TenantDecommissionStepName} finished, TenantDecommissionJob: {Job}.", DecommissionStepName, JsonConvert.SerializeObject(jobDto));
        }
    }
}
