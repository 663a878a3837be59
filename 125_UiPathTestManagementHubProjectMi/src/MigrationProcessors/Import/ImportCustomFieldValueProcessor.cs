/*
 * Imports custom field values from a migration package. Process sets the job status, lists the
 * JSON files under "objects/customfieldvalues" and passes them to ImportCustomFieldValuesAsync,
 * which wraps each file in a migration step log and reads its CustomFieldValuesDto. Each value
 * allowed by ShouldCreateEntityAsync goes to ValidateAndCreateCustomFieldValueAsync. That method
 * swaps the old owner ObjectId for the new one and creates the value through
 * ICustomFieldValueService with retries. Per-value outcomes become object migration logs, while a
 * failure at file level marks that file's step log Failed and stops the import.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using System;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class ImportCustomFieldValueProcessor : ImportObjectProcessorBase<ImportCustomFieldValueProcessor>, IProjectMigrationProcessor<ImportCustomFieldValueProcessor>
{
    public ImportCustomFieldValueProcessor(IProjectImportUtilities<ImportCustomFieldValueProcessor> importUtilities) : base(importUtilities)
    {
    }

    protected override string _migrationStepName => nameof(ImportCustomFieldValueProcessor);

    /// <summary>
    /// The status update comes first, so it happens even when no files exist. A null or empty file
    /// list returns before the finished log line, and exceptions are logged and rethrown.
    /// </summary>
    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);

        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.ImportingTestingProject
        });

        try
        {
            var customFieldValuesJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/customfieldvalues");

            if (customFieldValuesJsonFiles?.Any() is not true)
            {
                _logger.LogInformation("No custom field value json files were found. Migration Job: {MigrationJob}", migrationJob.ToString());
                return;
            }

            await ImportCustomFieldValuesAsync(
                migrationJob,
                customFieldValuesJsonFiles,
                migrationTaskContext);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, ex.GetDetails());
            throw;
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    /// <summary>
    /// Files are processed in order. The first file that throws has its step log set to Failed with
    /// a count of 0, and the rethrow ends the loop.
    /// </summary>
    private async Task ImportCustomFieldValuesAsync(
        ProjectMigrationJobDto migrationJob,
        IEnumerable<ProjectMigrationAttachmentDto> customFieldValuesJsonFiles,
        ProjectMigrationBackgroundTaskContext context)
    {
        foreach (var attachment in customFieldValuesJsonFiles)
        {
            try
            {
                var shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.CustomFieldValue, attachment.Folder, attachment.FileName);
                if (shouldExecuteStep)
                {
                    await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.CustomFieldValue, attachment.Folder, attachment.FileName);

                    var customFieldValues = await GetObjectsAsync<CustomFieldValuesDto>(attachment, context);
                    await ImportCustomFieldValuesInternalAsync(migrationJob, customFieldValues);
                    // The count includes values that were skipped or failed inside
                    // ValidateAndCreateCustomFieldValueAsync; a null DTO or list gives 0.
                    await UpdateMigrationStepLogAsync(MigrationStatus.Succeeded, customFieldValues?.CustomFieldValues?.Count() ?? 0);
                    _logger.LogInformation(
                        "Updated Migration Step log CustomFieldValues for file '{FileName}', size: {FileSize} bytes. Status: {Status}.",
                        attachment.FileName,
                        attachment.FileSize,
                        MigrationStatus.Succeeded);
                }
                else
                {
                    _logger.LogInformation(
                        "Skipped processing CustomFieldValues from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.",
                        attachment.FileName,
                        attachment.Folder,
                        attachment.FileSize);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in processing CustomFieldValues json file: {FileName}, Error: {ExceptionDetails}.", attachment.FileName, ex.GetDetails());
                await UpdateMigrationStepLogAsync(MigrationStatus.Failed, 0);
                throw;
            }
        }
    }

    /// <summary>
    /// A single scope and service instance serve all values in the file and are disposed on return;
    /// a null DTO or list means nothing is imported.
    /// </summary>
    private async Task ImportCustomFieldValuesInternalAsync(ProjectMigrationJobDto migrationJob, CustomFieldValuesDto customFieldValues)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var customFieldValueService = scope.ServiceProvider.GetRequiredService<ICustomFieldValueService>();

        foreach (var customFieldValue in customFieldValues?.CustomFieldValues ?? Enumerable.Empty<CustomFieldValueDto>())
        {
            // Keyed on the old ObjectId and the value's Name; a rejected value is only logged,
            // under the TestObject label, and gets no object migration log.
            var shouldCreate = await ShouldCreateEntityAsync(migrationJob, MigrationEntityType.CustomFieldValue, customFieldValue.ObjectId, customFieldValue.Name);

            if (shouldCreate)
            {
                await ValidateAndCreateCustomFieldValueAsync(migrationJob, customFieldValue, customFieldValueService);
            }
            else
            {
                _logger.LogInformation(
                    "{EntityType} was skipped: {ObjectLabelJson}",
                    MigrationEntityType.TestObject.ToString(),
                    customFieldValue.ToString());
            }
        }
    }

    /// <summary>
    /// The outcome is Succeeded only when the new owner id resolves and creation completes; a
    /// missing id or any caught exception gives Skipped. GetNewObjectIdAsync runs outside the try,
    /// so its exceptions skip the log and propagate to the file loop.
    /// </summary>
    private async Task ValidateAndCreateCustomFieldValueAsync(
        ProjectMigrationJobDto migrationJob,
        CustomFieldValueDto customFieldValue,
        ICustomFieldValueService customFieldValueService)
    {
        var oldObjectIdentifier = customFieldValue.ObjectId;
        var status = MigrationStatus.Pending;
        var newObjectIdentifier = await GetNewObjectIdAsync(migrationJob, customFieldValue.ObjectId, GetEntityType(customFieldValue.ObjectType));
        var details = string.Empty;
        var customFieldValueJson = customFieldValue.ToString();

        try
        {
            if (!newObjectIdentifier.IsNullOrWhiteSpace())
            {
                // Replaced before mapping, so the created value belongs to the new object;
                // customFieldValueJson still holds the original id.
                customFieldValue.ObjectId = newObjectIdentifier;
                        await CreateCustomFieldValueAsync(customFieldValue, customFieldValueService);
                status = MigrationStatus.Succeeded;
            }
            else
            {
                status = MigrationStatus.Skipped;
                // Example: a missing owner with ObjectType "TestCase" and id "42" gives "Object
                // (TestCase) with Id: 42 was not found."
                details = $"Object ({customFieldValue.ObjectType}) with Id: {oldObjectIdentifier} was not found.";
            }
        }
        catch (Exception ex)
        {
            status = MigrationStatus.Skipped;
            details = ex.GetDetails(5000);
            _logger.LogError(
                    "Error in importing {EntityType}: {ObjectLabelJson}. {ExceptionDetails}",
                    MigrationEntityType.TestObject.ToString(),
                    customFieldValueJson,
                    details);
        }
        finally
        {
            var createObjectMigrationLog = new CreateObjectMigrationLog
            {
                EntityType = MigrationEntityType.CustomFieldValue,
                NewObjectIdentifier = newObjectIdentifier,
                OldObjectIdentifier = oldObjectIdentifier,
                ProjectId = migrationJob.ProjectId,
                ProjectMigrationJobId = migrationJob.Id,
                Status = status,
                ObjectJson = customFieldValueJson,
                Details = details,
                EntityName = customFieldValue.Name
            };

            await CreateObjectMigrationLogAsync(createObjectMigrationLog);

            _logger.LogInformation(
                    "{EntityType} was {Status}: OldObjectIdentifier: {OldObjectIdentifier}, NewObjectIdentifier: {NewObjectIdentifier}, CustomFieldValueJson: {customFieldValueJson}",
                    MigrationEntityType.TestObject.ToString(),
                    status.ToString(),
                    oldObjectIdentifier,
                    newObjectIdentifier,
                    customFieldValueJson);
        }
    }

    /// <summary>
    /// Mapping and a fresh CorrelationId are redone inside the retried block, so each attempt sends
    /// a new command. Any exception that leaves Retry.IfThrowsAsync is caught in
    /// ValidateAndCreateCustomFieldValueAsync and recorded as Skipped.
    /// </summary>
    private async Task CreateCustomFieldValueAsync(CustomFieldValueDto customFieldValue, ICustomFieldValueService customFieldValueService)
    {
        await Retry.IfThrowsAsync(async () =>
        {
            var command = _mapper.Map<TestManagement.Abstractions.Commands.CreateCustomFieldValue>(customFieldValue);
            command.CorrelationId = Guid.NewGuid();
            await customFieldValueService.CreateAsync(command);
        }, _logger);
    }
}
