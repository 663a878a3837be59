/*
 * Deletes the migration step log records of one migration job. Process logs the start, sends a job
 * update with only the job Id, and then calls DeleteMigrationStepLogs. That method first tries one
 * bulk delete by job Id. If the bulk delete throws, it logs and falls back to
 * DeleteMigrationStepLogsAsync, which pages through the logs and deletes them one by one. Errors
 * from the fallback are caught and logged by Process, so the step reaches its finished log once
 * the job update succeeds.
 */
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class DeleteMigrationStepLogProcessor : ImportProcessorBase<DeleteMigrationStepLogProcessor>, IProjectMigrationProcessor<DeleteMigrationStepLogProcessor>
{
    public DeleteMigrationStepLogProcessor(IProjectImportUtilities<DeleteMigrationStepLogProcessor> importUtilities)
        : base(importUtilities)
    {
    }

    protected override string _migrationStepName => nameof(DeleteMigrationStepLogProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);

        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob { Id = migrationJob.Id });

        try
        {
            await DeleteMigrationStepLogs(migrationJob);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ErrorDetails}", _migrationStepName, ex.GetDetails());
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task DeleteMigrationStepLogs(ProjectMigrationJobDto migrationJob)
    {
        try
        {
            _projectMigrationStepLogService.DeleteAllByMigrationJobId(migrationJob.Id);
        }
        catch (Exception ex)
        {
            // Logs both method names, so the log shows the switch from the bulk delete to the
            // paged fallback.
            _logger.LogError("Error in {DeleteMigrationStepLogs}(), calling {DeleteMigrationStepLogsAsync}(): {ErrorDetails}", nameof(DeleteMigrationStepLogs), nameof(DeleteMigrationStepLogsAsync), ex.GetDetails());

            await DeleteMigrationStepLogsAsync(migrationJob);
        }
    }

    private async Task DeleteMigrationStepLogsAsync(ProjectMigrationJobDto migrationJob)
    {
        // With 2500 logs and no failures: the first page has Total 2500, Skip 0 and 1000 rows, so
        // 1500 are left. The next page has Total 1500, so 500 are left. The last has Total 500 and
        // 500 rows, which gives 0 and ends the loop.
        double recordsLeft;
        // Count of logs whose delete failed; they stay in the result set, so each later page skips
        // exactly this many.
        var recordsNotDeleted = 0;

        do
        {
            var migrationStepLogRequestModel = new ProjectMigrationStepLogRequestModel
            {
                ProjectMigrationJobId = migrationJob.Id,
                ProjectId = migrationJob.ProjectId
            };
            // Ordering by creation time keeps the older, undeleted records at the front of the
            // result, so skipping them lands on records not yet tried.
            migrationStepLogRequestModel.OrderBy = "Created ASC";
            // Deleted records leave the result set, so only the records that could not be deleted
            // are skipped.
            migrationStepLogRequestModel.Skip = recordsNotDeleted;
            // Fetches at most 1000 records per page.
            migrationStepLogRequestModel.Top = 1000;

            PagingModelDto<ProjectMigrationStepLogDto> pagedResult = await _projectMigrationStepLogService.GetAsync(migrationStepLogRequestModel);

            // A null result, null data or an empty page ends the loop at once.
            if (pagedResult?.Data?.Any() == true)
            {
                foreach (var migrationStepLog in pagedResult.Data)
                {
                    try
                    {
                        await _projectMigrationStepLogService.DeleteAsync(new DeleteProjectMigrationStepLog { Id = migrationStepLog.Id });
                    }
                    catch (Exception ex)
                    {
                        // Counting the failure makes later pages skip this record instead of
                        // fetching it again.
                        recordsNotDeleted++;
                        _logger.LogError("Error in deleting {ProjectMigrationStepLogDto}, {MigrationStepLog}. {ErrorDetails}", nameof(ProjectMigrationStepLogDto), migrationStepLog.ToString(), ex.GetDetails());
                    }
                }
            }
            else
            {
                // Reached when no records remain past the skipped ones, for example when every
                // remaining record failed to delete earlier.
                break;
            }

            // Total is read again on every page, before its records are deleted, so the loop stops
            // once a page reaches the end of the set.
            recordsLeft = pagedResult.Paging.Total - migrationStepLogRequestModel.Skip - pagedResult.Data.Count;

        } while (recordsLeft > 0);
    }
}
