/*
 * Writes the migration manifest held in the shared task context to manifest.json at the root of
 * the job's temporary directory. Process first marks the job as export in progress, then writes
 * the file, logging and rethrowing any failure. Counts that other export steps add to
 * context.Manifest, such as the custom field value total, appear in the file only if those steps
 * run before this one.
 */
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.UserManagement.Abstractions.Services;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class ExportManifestProcessor :
    ExportProcessorBase<ExportManifestProcessor>, IProjectMigrationProcessor<ExportManifestProcessor>
{
    /// <summary>
    /// A fixed file name despite the field's name, so each run replaces the manifest in the same
    /// location.
    /// </summary>
    private readonly string _fileNameTemplate = "manifest.json";

    public ExportManifestProcessor(IProjectExportUtilities<ExportManifestProcessor> exportUtilities) : base(
        exportUtilities)
    {
    }

    protected override string MigrationStepName => nameof(ExportManifestProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);
        await ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.ExportInProgress
        });
        try
        {
            await ExportManifestAsync(migrationTaskContext);
        }
        catch (Exception ex)
        {
            // Logs the error with its details and rethrows, so the failure still reaches the
            // caller and the finished message is skipped.
            Logger.LogError(ex, "Error in {MigrationStepName}: {ExceptionDetails}", MigrationStepName, ex.GetDetails());
            throw;
        }

        Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
    }

    /// <summary>
    /// Serializes the manifest using its own SchemaVersion. A collection expression holding the
    /// names ChunkSize and PackageSize is passed as the third argument.
    /// </summary>
    private async Task ExportManifestAsync(ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        var filePath = Path.Combine(migrationTaskContext.MigrationJobTempDirectory, _fileNameTemplate);
        // FileMode.Create truncates an existing manifest.json instead of appending to it.
        await using var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
        await using var sw = new StreamWriter(fileStream);
        await sw.WriteAsync(SerializeObject(migrationTaskContext.Manifest, migrationTaskContext.Manifest.SchemaVersion, [.. new List<string>{ "ChunkSize", "PackageSize" }]));
    }
}
