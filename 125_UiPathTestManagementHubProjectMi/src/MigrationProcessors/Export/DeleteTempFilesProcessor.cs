/*
 * Cleans up after a project export job by deleting that job's folder under the system temp path.
 * It logs the start, sends a job update that sets only the job id, then attempts the deletion. Any
 * deletion error is logged and swallowed, so cleanup problems do not fail the step.
 */
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class DeleteTempFilesProcessor : ExportProcessorBase<DeleteTempFilesProcessor>, IProjectMigrationProcessor<DeleteTempFilesProcessor>, IProjectMigrationProcessor
{
    public DeleteTempFilesProcessor(IProjectExportUtilities<DeleteTempFilesProcessor> exportUtilities) : base(exportUtilities) { }

    /// <summary>
    /// The class name serves as the step name in every log message this processor writes.
    /// </summary>
    protected override string MigrationStepName => nameof(DeleteTempFilesProcessor);
    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);

        await ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
        });

        // The path is per job, so jobs do not clash; for example, job id 42 maps to the TMH-42
        // folder under Path.GetTempPath().
        var jobTempDirectory = Path.Combine(Path.GetTempPath(), $"TMH-{migrationJob.Id}");
        TryDeleteTempObjects(() => FileSystemHelper.DeleteDirectory(jobTempDirectory), "Directory");

        Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
    }

    /// <summary>
    /// Runs the given delete action and catches every exception, logging it with objectType and the
    /// step name, so a failed delete never propagates out of Process.
    /// </summary>
    private void TryDeleteTempObjects(Action deleteDelegate, string objectType)
    {
        try
        {
            deleteDelegate.Invoke();
        }
        catch (Exception ex)
        {
            Logger.LogError("Error in deleting {ObjectType} in {MigrationStepName}. {ErrorDetails}", objectType, MigrationStepName, ex.GetDetails(int.MaxValue));
        }
    }
}
