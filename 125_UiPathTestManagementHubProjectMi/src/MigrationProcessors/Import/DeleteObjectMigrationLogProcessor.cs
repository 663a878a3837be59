/*
 * Clears the object migration log entries that belong to one migration job while it is being
 * imported. Process first updates the job record, then tries a single bulk delete by job Id. If
 * that call throws, it falls back to fetching the entries page by page and deleting them one at a
 * time. Failures at every level are logged and swallowed, so this step never rethrows to its
 * caller.
 */
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class DeleteObjectMigrationLogProcessor : ImportProcessorBase<DeleteObjectMigrationLogProcessor>, IProjectMigrationProcessor<DeleteObjectMigrationLogProcessor>
{
    public DeleteObjectMigrationLogProcessor(IProjectImportUtilities<DeleteObjectMigrationLogProcessor> importUtilities)
        : base(importUtilities)
    {

    }

    #region Properties

    /// <summary>
    /// Step name that is inserted into every log message this processor writes.
    /// </summary>
    protected override string _migrationStepName => nameof(DeleteObjectMigrationLogProcessor);

    #endregion

    #region Methods

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);

        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob { Id = migrationJob.Id });

        // Any exception from the deletion is logged here rather than propagated, so the "finished"
        // message is still written.
        try
        {
            await DeleteObjectMigrationLogs(migrationJob);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ErrorDetails}", _migrationStepName, ex.GetDetails());
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task DeleteObjectMigrationLogs(ProjectMigrationJobDto migrationJob)
    {
        try
        {
            // The bulk delete is tried first; the per-entry path below only runs when this call
            // throws.
            _objectMigrationLogService.DeleteAllByMigrationJobId(migrationJob.Id);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {DeleteObjectMigrationLogs}(), calling {DeleteObjectMigrationLogsAsync}(): {ErrorDetails}",
                              nameof(DeleteObjectMigrationLogs), nameof(DeleteObjectMigrationLogsAsync), ex.GetDetails());

            await DeleteObjectMigrationLogsAsync(migrationJob);
        }
    }

    /// <summary>
    /// Deletes the entries one by one in pages of up to 1000. It re-queries after each page because
    /// deleted entries drop out of the result set.
    /// </summary>
    private async Task DeleteObjectMigrationLogsAsync(ProjectMigrationJobDto migrationJob)
    {
        /// It is possible that list of available ObjectMigrationLogDto entries is extremely long,
        /// so we need to operate with page-by-page approach by calling GetAsync() with different <page> arguments.
        /// Need to technically re-query the list of available ObjectMigrationLogs each time when Deleted,
        /// hence Skip only counts the entries that could not be deleted.
        var objectMigrationLogs = default(PagingModelDto<ObjectMigrationLogDto>);
        // Counts only the entries whose deletion failed, which stay at the front of the
        // Created-ordered list and must be skipped on the next query.
        var skip = 0;

        // Trace: Total 1200, all deletes succeed, so skip stays 0 and a second query takes the
        // remaining 200. If 3 of those fail, skip becomes 3 and Total 200 > 3 loops again; that
        // query returns Total 3 and no data, which breaks the loop.
        do
        {
            var objectMigrationLogRequestModel = new ObjectMigrationLogRequestModel()
            {
                ProjectMigrationJobId = migrationJob.Id,
                ProjectId = migrationJob.ProjectId,
                OrderBy = $"{nameof(ObjectMigrationLogDto.Created)} ASC",
                Skip = skip,
                Top = 1000
            };

            objectMigrationLogs = await _objectMigrationLogService.GetAsync(objectMigrationLogRequestModel);

            // A null result, a null Data or an empty page ends the loop even if Total says more
            // entries exist.
            if (objectMigrationLogs?.Data?.Any() ?? false)
            {
                foreach (var objectMigrationLog in objectMigrationLogs.Data)
                {
                    try
                    {
                        await _objectMigrationLogService.DeleteAsync(new DeleteObjectMigrationLog { Id = objectMigrationLog.Id });
                    }
                    catch (Exception ex)
                    {
                        // The failed entry remains in storage, so the next query must skip past it
                        // to avoid fetching it again.
                        skip++;
                        _logger.LogError("Error in deleting {ObjectMigrationLogDto}, {ObjectMigrationLog}. {ErrorDetails}", nameof(ObjectMigrationLogDto), objectMigrationLog.ToString(), ex.GetDetails());
                    }
                }
            }
            else
            {
                break;
            }
        }
        while (objectMigrationLogs.Paging.Total > skip);
    }

    #endregion
}
