/*
 * Marks the migration job Completed and saves the manifest from the shared task context in the
 * same update. The manifest carries whatever other steps have written into it, such as the test
 * step count.
 */
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class UpdateMigrationJobProcessor(IProjectExportUtilities<UpdateMigrationJobProcessor> exportUtilities)
    : ExportProcessorBase<UpdateMigrationJobProcessor>(exportUtilities), IProjectMigrationProcessor<UpdateMigrationJobProcessor>
{
    protected override string MigrationStepName => nameof(UpdateMigrationJobProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);

        // The status and manifest go in one command, so the stored manifest matches the moment the
        // job is marked Completed.
        var updateJob = new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.Completed,
            Manifest = migrationTaskContext.Manifest
        };

        // Unlike the test step export, this call has no try/catch, so any failure propagates to
        // the caller without being logged here.
        await ProjectMigrationJobService.UpdateJobAsync(updateJob);

        Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
    }
}
