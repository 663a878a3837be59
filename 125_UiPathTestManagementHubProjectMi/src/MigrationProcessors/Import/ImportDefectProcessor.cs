/*
 * Imports defects from a migration package into the target project, one defect JSON file at a
 * time. Process marks the job in progress, collects the files under the defects folder and passes
 * them to ImportDefectsAsync. That method opens a step log for each file, reads the file's
 * DefectsDto and hands it to ImportDefectsInternalAsync. ImportDefectsInternalAsync creates every
 * defect that ShouldCreateEntityAsync allows through CreateDefectAsync and writes one object
 * migration log per attempt, whatever its outcome. The logger, mapper, scope factory and job
 * service used here are inherited from ImportObjectProcessorBase.
 */
using DefectDto = UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs.DefectDto;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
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

public class ImportDefectProcessor : ImportObjectProcessorBase<ImportDefectProcessor>, IProjectMigrationProcessor<ImportDefectProcessor>
{
    public ImportDefectProcessor(IProjectImportUtilities<ImportDefectProcessor> importUtilities)
        : base(importUtilities)
    {
    }

    /// <summary>
    /// Used as the step name in the start, finish and error log messages.
    /// </summary>
    protected override string _migrationStepName => nameof(ImportDefectProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
        // The job is set to InProgress before any file is read, so this happens even when no
        // defect files are found.
        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
            { Id = migrationJob.Id, Status = MigrationJobStatus.InProgress });

        try
        {
            var defectJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/defects");
            // A null or empty file list is not an error: only an information log is written and
            // the step finishes normally.
            if (defectJsonFiles?.Any() == true)
            {
                await ImportDefectsAsync(migrationJob, defectJsonFiles, migrationTaskContext);
            }
            else
            {
                _logger.LogInformation("No defect json files were found. Migration Job: {MigrationJobCount}", migrationJob.ToString());
            }
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, ex.GetDetails(int.MaxValue));
            // Rethrowing lets the caller see the failure, and the finished message below is then
            // not logged.
            throw;
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task ImportDefectsAsync(
        ProjectMigrationJobDto migrationJob,
        IEnumerable<ProjectMigrationAttachmentDto> defectJsonFiles,
        ProjectMigrationBackgroundTaskContext context)
    {
        foreach (var attachment in defectJsonFiles)
        {
            try
            {
                // A file rejected here is only logged, and no step log is created for it.
                var shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.Defect, attachment.Folder, attachment.FileName);
                if (shouldExecuteStep)
                {
                    // The step log is created before the file is read, so the catch below has a
                    // log to mark as InProgressWithErrors if reading or importing fails.
                    await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.Defect, attachment.Folder, attachment.FileName);
                    var defects = await GetObjectsAsync<DefectsDto>(attachment, context);
                    await ImportDefectsInternalAsync(migrationJob, defects);
                    // The count covers every defect in the file, including ones that failed or
                    // were skipped individually; a file of 10 defects with 2 failures is still
                    // recorded as Succeeded with 10.
                    await UpdateMigrationStepLogAsync(MigrationStatus.Succeeded, defects?.Defects == null ? 0 : defects.Defects.Count());
                    _logger.LogInformation("Updated Migration Step log defects for file '{FileName}', size: {FileSize} bytes. Status: {Status}.", attachment.FileName, attachment.FileSize, MigrationStatus.Succeeded);
                }
                else
                {
                    _logger.LogInformation("Skipped processing defects from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.", attachment.FileName, attachment.Folder, attachment.FileSize);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in processing ObjectLabel json file: {FileName}, Error: {ExceptionDetails}", attachment.FileName, ex.GetDetails(int.MaxValue));
                await UpdateMigrationStepLogAsync(MigrationStatus.InProgressWithErrors, 0);
                // Rethrowing ends the loop, so files after the failing one are not processed.
                throw;
            }
        }
    }

    private async Task ImportDefectsInternalAsync(ProjectMigrationJobDto migrationJob, DefectsDto defects)
    {
        // One scope, and so one IDefectService, serves all defects of a file and is disposed when
        // the method returns.
        using var serviceScope = _serviceScopeFactory.CreateScope();
        var defectService = serviceScope.ServiceProvider.GetRequiredService<IDefectService>();

        // A null DefectsDto or a null Defects list gives no iterations.
        foreach (var defect in defects?.Defects ?? Enumerable.Empty<DefectDto>())
        {
            // The JSON is taken before creation, so every log shows the defect as it was read from
            // the file.
            var defectJson = defect.ToString();
            var oldObjectIdentifier = defect.Id.ToString();
            // The old id and the name decide whether the defect is created; a rejected defect gets
            // only an information log and no object log.
            var shouldCreate = await ShouldCreateEntityAsync(migrationJob, MigrationEntityType.Defect, oldObjectIdentifier, defect.Name);
            if (shouldCreate)
            {
                // Stays empty unless the defect is created, so only a created defect's object log
                // records its new id.
                var newObjectIdentifier = string.Empty;
                var status = MigrationStatus.Pending;
                var details = string.Empty;

                try
                {
                    var defectId = await CreateDefectAsync(migrationJob, defect,
                        defectService
                    );

                    // Reached only when creation succeeds, so a failed defect leaves no cache
                    // entry for its old id.
                    SetNewObjectIdInCache(migrationJob, oldObjectIdentifier, defectId);
                    newObjectIdentifier = defectId.ToString();
                    status = MigrationStatus.Succeeded;
                }
                catch (Exception ex)
                {
                    // A failure of one defect is caught and recorded here, so the loop goes on
                    // with the next defect.
                    status = MigrationStatus.Failed;
                    details = ex.GetDetails(5000);
                    _logger.LogError("Error in importing {EntityType}: {DefectJson}. {ExceptionDetails}", MigrationEntityType.Defect.ToString(), defectJson, details);
                }
                finally
                {
                    // Runs for every attempted defect: the log holds Succeeded with the new id, or
                    // Failed with an empty new id and the exception details.
                    var createObjectMigrationLog = new CreateObjectMigrationLog
                    {
                        EntityType = MigrationEntityType.Defect,
                        NewObjectIdentifier = newObjectIdentifier,
                        OldObjectIdentifier = oldObjectIdentifier,
                        ProjectId = migrationJob.ProjectId,
                        ProjectMigrationJobId = migrationJob.Id,
                        Status = status,
                        ObjectJson = defectJson,
                        Details = details,
                        EntityName = defect.Name
                    };
                    await CreateObjectMigrationLogAsync(createObjectMigrationLog);

                    _logger.LogInformation("{EntityType} was {Status}: OldObjectIdentifier: {OldObjectIdentifier}, NewObjectIdentifier: {NewObjectIdentifier}, ObjectLabelJson: {ObjectLabelJson}",
                        MigrationEntityType.Defect.ToString(), status.ToString(), oldObjectIdentifier, newObjectIdentifier, defectJson);
                }
            }
            else
            {
                _logger.LogInformation("{EntityType} was skipped: {DefectJson}", MigrationEntityType.Defect.ToString(), defectJson);
            }
        }
    }

    private async Task<Guid> CreateDefectAsync(ProjectMigrationJobDto migrationJob, DefectDto defect, IDefectService defectService)
    {
        // The body is retried as one unit, but once CreateAsync has succeeded a retry only
        // repeats the connector call for the defect already created.
        // The same correlation id ties the defect and its connector record to one defect.
        var correlationId = Guid.NewGuid();
        // Declared outside the retried lambda so that its value survives from one attempt to the
        // next.
        Guid? createdDefectId = null;
        return await UiPath.TestManagementHub.Common.Helper.Retry.IfThrowsAsync(async () =>
        {
            if (createdDefectId == null)
            {
                var defectCommand = _mapper.Map<CreateDefect>(defect);
                defectCommand.CorrelationId = correlationId;
                defectCommand.ProjectId = migrationJob.ProjectId;
                var defectCreated = await defectService.CreateAsync(defectCommand);
                createdDefectId = defectCreated.Id;
            }

            // The connector record is mapped from the same source defect and linked to the created
            // defect's id.
            var connectorDefectCommand = _mapper.Map<CreateConnectorDefect>(defect);
            connectorDefectCommand.DefectId = createdDefectId.Value;
            connectorDefectCommand.CorrelationId = correlationId;
            await defectService.CreateConnectorDefectAsync(connectorDefectCommand);

            return createdDefectId.Value;
        }, _logger);
    }
}
