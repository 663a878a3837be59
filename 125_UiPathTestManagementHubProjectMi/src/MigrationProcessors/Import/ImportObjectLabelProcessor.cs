/*
 * Imports object labels from a migration package and attaches each label to the object it labelled
 * once that object has been migrated. Process and ImportObjectLabelsAsync follow the per-file flow
 * of the other import steps: mark the job in progress, open a step log for each file, read an
 * ObjectLabelsDto and import it. For each label that ShouldCreateEntityAsync allows,
 * ValidateAndCreateObjectLabelAsync looks up the new id of the labelled object from its old
 * ObjectId and type, points the label at that id and creates it through CreateObjectLabelAsync. A
 * label whose target has no new id is logged as Failed, so this step relies on the labelled
 * objects having been imported earlier.
 */
using ObjectLabelDto = UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs.ObjectLabelDto;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Services;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class ImportObjectLabelProcessor : ImportObjectProcessorBase<ImportObjectLabelProcessor>, IProjectMigrationProcessor<ImportObjectLabelProcessor>
{
    public ImportObjectLabelProcessor(IProjectImportUtilities<ImportObjectLabelProcessor> importUtilities)
        : base(importUtilities)
    {
    }

    protected override string _migrationStepName => nameof(ImportObjectLabelProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
        // The job is set to InProgress before any file is read, even when no label files exist.
        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
            { Id = migrationJob.Id, Status = MigrationJobStatus.InProgress });

        try
        {
            var objectLabelJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/objectlabels");
            // A null or empty file list is only logged and the step ends normally.
            if (objectLabelJsonFiles?.Any() == true)
            {
                await ImportObjectLabelsAsync(migrationJob, objectLabelJsonFiles, migrationTaskContext);
            }
            else
            {
                _logger.LogInformation("No object label json files were found. Migration Job: {MigrationJob}", migrationJob.ToString());
            }
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, ex.GetDetails(int.MaxValue));
            throw;
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task ImportObjectLabelsAsync(
        ProjectMigrationJobDto migrationJob,
        IEnumerable<ProjectMigrationAttachmentDto> objectLabelJsonFiles,
        ProjectMigrationBackgroundTaskContext context)
    {
        foreach (var attachment in objectLabelJsonFiles)
        {
            try
            {
                // A rejected file is only logged, and no step log is created for it.
                var shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.ObjectLabel, attachment.Folder, attachment.FileName);
                if (shouldExecuteStep)
                {
                    // Created before reading, so the catch below can mark this file's step log as
                    // InProgressWithErrors.
                    await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.ObjectLabel, attachment.Folder, attachment.FileName);
                    var objectLabels = await GetObjectsAsync<ObjectLabelsDto>(attachment, context);
                    await ImportObjectLabelsInternalAsync(migrationJob, objectLabels);
                    // The count includes labels that failed or were skipped individually.
                    await UpdateMigrationStepLogAsync(MigrationStatus.Succeeded, objectLabels?.ObjectLabels == null ? 0 : objectLabels.ObjectLabels.Count());
                    _logger.LogInformation("Updated Migration Step log objectLabels for file '{FileName}', size: {FileSize} bytes. Status: {Status}.", attachment.FileName, attachment.FileSize, MigrationStatus.Succeeded);
                }
                else
                {
                    _logger.LogInformation("Skipped processing objectLabels from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.", attachment.FileName, attachment.Folder, attachment.FileSize);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in processing ObjectLabel json file: {FileName}, Error: {ExceptionDetails}.", attachment.FileName, ex.GetDetails(int.MaxValue));
                await UpdateMigrationStepLogAsync(MigrationStatus.InProgressWithErrors, 0);
                // Rethrowing stops processing of the remaining files and reaches Process, which
                // logs the error and rethrows again.
                throw;
            }
        }
    }

    private async Task ImportObjectLabelsInternalAsync(ProjectMigrationJobDto migrationJob, ObjectLabelsDto objectLabels)
    {
        // One scope and one IObjectLabelService serve all labels of the file.
        using var serviceScope = _serviceScopeFactory.CreateScope();
        var objectLabelService = serviceScope.ServiceProvider.GetRequiredService<IObjectLabelService>();

        foreach (var objectLabel in objectLabels?.ObjectLabels ?? Enumerable.Empty<ObjectLabelDto>())
        {
            // The check is keyed on the labelled object's old id and the label name.
            var shouldCreate = await ShouldCreateEntityAsync(migrationJob, MigrationEntityType.ObjectLabel, objectLabel.ObjectId, objectLabel.Name);
            if (shouldCreate)
            {
                await ValidateAndCreateObjectLabelAsync(migrationJob, objectLabel, objectLabelService);
            }
            else
            {
                _logger.LogInformation("{EntityType} was skipped: {ObjectLabelJson}", MigrationEntityType.ObjectLabel.ToString(), objectLabel.ToString());
            }
        }
    }

    private async Task ValidateAndCreateObjectLabelAsync(ProjectMigrationJobDto migrationJob, ObjectLabelDto objectLabel, IObjectLabelService objectLabelService)
    {
        var oldObjectIdentifier = objectLabel.ObjectId;
        var status = MigrationStatus.Pending;
        // Looks up the migrated id of the labelled object, using the entity type derived from
        // ObjectType; a null, empty or whitespace result is treated as not found.
        var newObjectIdentifier = await GetNewObjectIdAsync(migrationJob, objectLabel.ObjectId, GetEntityType(objectLabel.ObjectType));
        var details = string.Empty;
        // Captured before ObjectId is overwritten, so the logs keep the original reference.
        var objectLabelJson = objectLabel.ToString();
        try
        {
            if (!newObjectIdentifier.IsNullOrWhiteSpace())
            {
                // Changes the DTO itself, so after this line the label points at the migrated
                // object.
                objectLabel.ObjectId = newObjectIdentifier;
                await CreateObjectLabelAsync(migrationJob, objectLabel, objectLabelService);
                status = MigrationStatus.Succeeded;
            }
            else
            {
                status = MigrationStatus.Failed;
                // For example, ObjectType "TestCase" with old id "42" gives "Object (TestCase)
                // with Id: 42 was not found."
                details = $"Object ({objectLabel.ObjectType}) with Id: {oldObjectIdentifier} was not found.";
            }
        }
        catch (Exception ex)
        {
            status = MigrationStatus.Failed;
            details = ex.GetDetails(5000);
            _logger.LogError("Error in importing {EntityType}: {ObjectLabelJson}. {ExceptionDetails}", MigrationEntityType.ObjectLabel.ToString(), objectLabelJson, details);
        }
        finally
        {
            // NewObjectIdentifier holds the labelled object's new id, or the lookup result when
            // nothing was found, not an id of the label; the Guid returned by
            // CreateObjectLabelAsync is not used.
            var createObjectMigrationLog = new CreateObjectMigrationLog
            {
                EntityType = MigrationEntityType.ObjectLabel,
                NewObjectIdentifier = newObjectIdentifier,
                OldObjectIdentifier = oldObjectIdentifier,
                ProjectId = migrationJob.ProjectId,
                ProjectMigrationJobId = migrationJob.Id,
                Status = status,
                ObjectJson = objectLabelJson,
                Details = details,
                EntityName = objectLabel.Name
            };
            await CreateObjectMigrationLogAsync(createObjectMigrationLog);

            _logger.LogInformation("{EntityType} was {Status}: OldObjectIdentifier: {OldObjectIdentifier}, NewObjectIdentifier: {NewObjectIdentifier}, ObjectLabelJson: {ObjectLabelJson}",
                MigrationEntityType.ObjectLabel.ToString(), status.ToString(), oldObjectIdentifier, newObjectIdentifier, objectLabelJson);
        }
    }

    private async Task<Guid> CreateObjectLabelAsync(ProjectMigrationJobDto migrationJob, ObjectLabelDto objectLabel, IObjectLabelService objectLabelService)
    {
        // Each attempt maps a new command with a new correlation id, whereas defect creation keeps
        // one correlation id across its attempts.
        return await Retry.IfThrowsAsync(async () =>
        {
            var command = _mapper.Map<CreateObjectLabel>(objectLabel);
            command.CorrelationId = Guid.NewGuid();
            command.ProjectId = migrationJob.ProjectId;
            var objectLabelCreated = await objectLabelService.CreateAsync(command);
            return objectLabelCreated.Id;
        }, _logger);
    }
}
