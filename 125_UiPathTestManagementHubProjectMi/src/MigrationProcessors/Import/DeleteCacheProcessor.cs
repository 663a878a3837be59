/*
 * Removes the in-memory cache entries whose string keys begin with the job's prefix, "PMI-"
 * followed by the migration job Id. Process logs the start, sends a job update with only the job
 * Id, and then calls ClearCache. Errors are logged and not rethrown, both for each key and for the
 * whole step.
 */
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class DeleteCacheProcessor : ImportProcessorBase<DeleteCacheProcessor>, IProjectMigrationProcessor<DeleteCacheProcessor>
{
    public DeleteCacheProcessor(IProjectImportUtilities<DeleteCacheProcessor> importUtilities)
        : base(importUtilities)
    {
    }

    protected override string _migrationStepName => nameof(DeleteCacheProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);

        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob { Id = migrationJob.Id });

        try
        {
            // For a job with Id 42 the prefix is "PMI-42".
            ClearCache($"PMI-{migrationJob.Id}");
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ErrorDetails}", _migrationStepName, ex.GetDetails());
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private void ClearCache(string prefix)
    {
        // IndexOf(prefix) == 0 keeps only keys that start with the prefix; keys that contain it
        // anywhere else stay in the cache.
        var keys = _memoryCache.GetKeys<string>().Where(key => key.IndexOf(prefix) == 0);

        foreach (var key in keys)
        {
            // A failed removal is logged with its key, and the remaining keys are still tried.
            try
            {
                _memoryCache.Remove(key);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in deleting cache entry for key '{Key}' in {MigrationStepName}. {ErrorDetails}", key, _migrationStepName, ex.GetDetails());
            }
        }
    }
}
