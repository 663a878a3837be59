/*
 * Removes the stored attachments of four migration attachment types for one migration job. Process
 * logs the start, sends a job update that carries only the job Id, and then runs
 * DeleteAllAttachmentsAsync. That method gets the matching attachments through
 * GetAllAttachmentsAsync and deletes them one at a time. Failures are logged, not thrown, at two
 * levels: for each attachment and for the whole step. So one failed attachment does not stop the
 * rest, and the step still logs that it finished.
 */
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class DeleteAttachmentProcessor : ImportProcessorBase<DeleteAttachmentProcessor>, IProjectMigrationProcessor<DeleteAttachmentProcessor>
{
    public DeleteAttachmentProcessor(IProjectImportUtilities<DeleteAttachmentProcessor> importUtilities)
        : base(importUtilities)
    {
    }

    /// <summary>
    /// Step name used in every log message this processor writes; it is the class name.
    /// </summary>
    protected override string _migrationStepName => nameof(DeleteAttachmentProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);

        // This call sits outside the try block, so a failure here goes to the caller and no
        // attachments are deleted.
        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob { Id = migrationJob.Id });

        try
        {
            await DeleteAllAttachmentsAsync(migrationJob);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ErrorDetails}", _migrationStepName, ex.GetDetails());
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task DeleteAllAttachmentsAsync(ProjectMigrationJobDto migrationJob)
    {
        // An empty result skips the loop entirely; an exception while fetching is caught and
        // logged by Process.
        var attachments = await GetAllAttachmentsAsync(migrationJob);
        
        foreach (var attachment in attachments)
        {
            // Each attachment has its own try, so a failed delete is logged with the file name and
            // the loop goes on to the next attachment.
            try
            {
                var deleteAttachment = new DeleteProjectMigrationAttachment { Id = attachment.Id };

                await _projectMigrationAttachmentService.DeleteAsync(deleteAttachment);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in deleting attachment: {FileName}, in {MigrationStepName}. {ErrorDetails}", attachment.FileName, _migrationStepName, ex.GetDetails());
            }
        }
    }

    private async Task<IEnumerable<ProjectMigrationAttachmentDto>> GetAllAttachmentsAsync(ProjectMigrationJobDto migrationJob)
    {
        // Filters by the job Id and these four types only; attachments of any other type for this
        // job are left in place.
        var attachementRequestModel = new ProjectMigrationAttachmentRequestModel
        {
            MigrationJobId = migrationJob.Id,
            Types = new List<MigrationAttachmentType>
            {
                MigrationAttachmentType.TestCaseLog,
                MigrationAttachmentType.ManagedFile,
                MigrationAttachmentType.StepLog,
                MigrationAttachmentType.TestSetExecution
            }
        };

        return await _projectMigrationAttachmentService.GetProjectMigrationAttachmentsAsync(attachementRequestModel);
    }
}
