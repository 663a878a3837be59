/*
 * Cleans up the temporary files and directories left on disk by a migration import job. It deletes
 * the package file and the job's temp directory named in the task context. It then deletes any
 * directory in the system temp folder whose path starts with the job's TMH-prefixed name. Each
 * deletion goes through TryDeleteTempObjects, so one failure does not stop the others.
 */
using System.IO;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class DeleteTempFilesProcessor : ImportProcessorBase<DeleteTempFilesProcessor>, IProjectMigrationProcessor<DeleteTempFilesProcessor>
{
    /// <summary>
    /// Labels used only to name the object type in error logs.
    /// </summary>
    private readonly string _file = "File";
    private readonly string _directory = "Directory";
    public DeleteTempFilesProcessor(IProjectImportUtilities<DeleteTempFilesProcessor> importUtilities)
        : base(importUtilities)
    {

    }

    #region Properties

    protected override string _migrationStepName => nameof(DeleteTempFilesProcessor);

    #endregion

    #region Methods

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);

        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob { Id = migrationJob.Id });

        try
        {
            // temp contents extracted from the migrationPackage
            TryDeleteTempObjects(() =>
                FileSystemHelper.DeleteFile(migrationTaskContext?.PackageFileFullName),
            _file);

            // A null context passes null to the helper; any exception that causes is caught and
            // logged by TryDeleteTempObjects.
            TryDeleteTempObjects(() =>
                FileSystemHelper.DeleteDirectory(migrationTaskContext?.MigrationJobTempDirectory),
            _directory);

            // Previous Migration Job-s might have crashed/bombed with unhandled exceptions, hence their Temp contents
            // might have been left behind. Hence, cleaning up the Temp directory of these left-behind contents:
            var jobTempDirectory = Path.Combine(Path.GetTempPath(), $"TMH-{migrationJob.Id}");

            // This is a prefix match on the full path. For job 42, every temp directory whose path
            // begins with "<temp>/TMH-42" is deleted.
            foreach (var directory in Directory.GetDirectories(Path.GetTempPath()).Where(dir => dir.IndexOf(jobTempDirectory) == 0))
            {
                TryDeleteTempObjects(() =>
                    FileSystemHelper.DeleteDirectory(directory),
                _directory);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ErrorDetails}", _migrationStepName, ex.GetDetails());
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    /// <summary>
    /// Runs one deletion and logs any exception together with objectType, so the caller can
    /// continue with the next object.
    /// </summary>
    private void TryDeleteTempObjects(Action deleteDelegate, string objectType)
    {
        try
        {
            deleteDelegate.Invoke();
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in deleting {ObjectType} in {MigrationStepName}. {ErrorDetails}", objectType, _migrationStepName, ex.GetDetails());
        }
    }

    #endregion
}
