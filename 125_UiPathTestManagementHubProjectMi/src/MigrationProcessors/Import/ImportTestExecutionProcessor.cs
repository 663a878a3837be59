/*
 * Imports test executions from a migration job's exported JSON files into the target project.
 * Process marks the job as processing entities, gathers the attachments under
 * "objects/testexecutions" and passes them to ImportTestExecutionsAsync. For each file, that
 * method decides whether the step runs, opens a step log, reads the file and closes the log with a
 * count or an aborted status. Each execution in a file is checked, has its test set id remapped,
 * is created through ITestExecutionService with retries and gets an object migration log. The
 * old-to-new id pair is then stored through SetNewObjectIdInCache.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class ImportTestExecutionProcessor : ImportObjectProcessorBase<ImportTestExecutionProcessor>, IProjectMigrationProcessor<ImportTestExecutionProcessor>
{
    public ImportTestExecutionProcessor(IProjectImportUtilities<ImportTestExecutionProcessor> importUtilities) : base(importUtilities) { }

    /// <summary>
    /// Used as the step name in every log message of this processor.
    /// </summary>
    protected override string _migrationStepName => nameof(ImportTestExecutionProcessor);

    /// <summary>
    /// This method executes the ImportTestExecutionProcessor step of the project import job.
    /// </summary>
    /// <param name="migrationJob">The migration job.</param>
    /// <param name="migrationTaskContext">The background task context.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
        // The status update runs before any file is read, so the job shows ProcessingEntity even
        // when no test execution files exist.
        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.ProcessingEntity,
        });
        try
        {
            IEnumerable<ProjectMigrationAttachmentDto> testExecutionJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/testexecutions");
            // A null result and an empty one are handled the same way: the step only logs and
            // finishes without error.
            if (testExecutionJsonFiles?.Any() == true)
            {
                await ImportTestExecutionsAsync(migrationJob, testExecutionJsonFiles, migrationTaskContext);
            }
            else
            {
                _logger.LogInformation("No TestExecution json files were found. Migration Job: {MigrationJob}", migrationJob);
            }
        }
        catch (Exception e)
        {
            _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, e.GetDetails());
            // Rethrown after logging, so the caller sees the failure and the "finished" message is
            // not written.
            throw;
        }
        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task ImportTestExecutionsAsync(ProjectMigrationJobDto migrationJob, IEnumerable<ProjectMigrationAttachmentDto> testExecutionJsonFiles, ProjectMigrationBackgroundTaskContext context)
    {
        foreach (ProjectMigrationAttachmentDto attachment in testExecutionJsonFiles)
        {
            try
            {
                // The decision is made per file from its folder and file name; a skipped file gets
                // no step log at all.
                bool shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.TestExecution, attachment.Folder, attachment.FileName);
                if (shouldExecuteStep)
                {
                    // This must come before the UpdateMigrationStepLogAsync calls below, which are
                    // given only a status and a count and no file identity.
                    await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.TestExecution, attachment.Folder, attachment.FileName);
                    TestExecutionsDto testExecutions = await GetObjectsAsync<TestExecutionsDto>(attachment, context);
                    await ImportTestExecutionsInternalAsync(migrationJob, testExecutions);
                    // The count is the number of entries in the file, or 0 if the file yields
                    // null. For example, a file with 12 entries is logged as Succeeded with 12
                    // even if some entries failed, because per-entry failures are caught in
                    // ValidateAndCreateTestExecutionAsync.
                    await UpdateMigrationStepLogAsync(MigrationStatus.Succeeded, testExecutions?.TestExecutions?.Count() ?? 0);
                    _logger.LogInformation(
                        "Updated Migration Step log testExecutions for file '{FileName}', size: {FileSize} bytes. Status: {Status}.",
                        attachment.FileName,
                        attachment.FileSize,
                        MigrationStatus.Succeeded);
                }
                else
                {
                    _logger.LogInformation(
                        "Skipped processing testExecutions from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.",
                        attachment.FileName,
                        attachment.Folder,
                        attachment.FileSize);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(
                    "Error in processing TestExecution json file: {FileName}, Error: {ExceptionMessage}.",
                    attachment.FileName,
                    e.GetDetails());
                // Any exception from the check, the read or the import marks the step Aborted with
                // 0, and the rethrow stops the remaining files.
                await UpdateMigrationStepLogAsync(MigrationStatus.Aborted, 0);
                throw;
            }
        }
    }

    private async Task ImportTestExecutionsInternalAsync(ProjectMigrationJobDto migrationJob, TestExecutionsDto testExecutions)
    {
        // One scope is opened per file, and the resolved service is shared by all executions of
        // that file until the scope is disposed.
        using var scope = _serviceScopeFactory.CreateScope();
        var testExecutionService = scope.ServiceProvider.GetRequiredService<ITestExecutionService>();
        // A null file result or a null list gives zero iterations instead of an exception.
        foreach (TestExecutionDto testExecution in testExecutions?.TestExecutions ?? Enumerable.Empty<TestExecutionDto>())
        {
            // Entries rejected here are only logged and get no object migration log.
            bool shouldCreate = await ShouldCreateEntityAsync(migrationJob, MigrationEntityType.TestExecution, testExecution.Id, testExecution.Name);
            if (shouldCreate)
            {
                await ValidateAndCreateTestExecutionAsync(migrationJob, testExecution, testExecutionService);
            }
            else
            {
                _logger.LogInformation("TestExecution was skipped: {TestExecutionJson}", testExecution);
            }
        }
    }

    private async Task ValidateAndCreateTestExecutionAsync(ProjectMigrationJobDto migrationJob, TestExecutionDto testExecution, ITestExecutionService testExecutionService)
    {
        // The JSON snapshot is taken before TestSetId is rewritten, so the log keeps the exported
        // values.
        string testExecutionJson = testExecution.ToString(), oldObjectIdentifier = testExecution.Id;
        MigrationStatus status = MigrationStatus.Pending;

        string newTestSetId = string.Empty;
        // Only a non-blank, non-empty-guid id is looked up. This lookup sits outside the try
        // below, so an exception from it skips the object log and aborts the whole file.
        if (!testExecution.TestSetId.IsNullOrWhiteSpace() && !testExecution.TestSetId.IsEmptyGuid())
        {
            newTestSetId = await GetNewObjectIdAsync(migrationJob, testExecution.TestSetId, MigrationEntityType.TestSet);
        }

        Guid newObjectIdentifier = Guid.Empty;
        string details = string.Empty;

        try
        {
            if (newTestSetId.IsNullOrWhiteSpace())
            {
                // Creation still goes ahead with an empty-guid test set, so a Succeeded log can
                // carry this note in Details.
                details = "TestSet was not found in the project. Old TestSetId: " + testExecution.TestSetId;
                testExecution.TestSetId = Guid.Empty.ToString();
            }
            else
            {
                testExecution.TestSetId = newTestSetId;
            }

            newObjectIdentifier = await CreateTestExecutionAsync(migrationJob, testExecution, testExecutionService);
            status = MigrationStatus.Succeeded;
        }
        catch (Exception e)
        {
            status = MigrationStatus.Failed;
            // The failure is recorded and not rethrown, so the remaining executions in the file
            // are still imported.
            details = e.GetDetails(5000);
            _logger.LogError("Error in importing testExecution: {TestExecutionJson}. {ExceptionDetails}", testExecutionJson, details);
        }
        finally
        {
            // Running in finally means every attempted execution gets a log. NewObjectIdentifier
            // stays empty unless the status is Succeeded.
            var createObjectMigrationLog = new CreateObjectMigrationLog
            {
                EntityType = MigrationEntityType.TestExecution,
                NewObjectIdentifier = status == MigrationStatus.Succeeded ? newObjectIdentifier.ToString() : string.Empty,
                OldObjectIdentifier = oldObjectIdentifier,
                ProjectId = migrationJob.ProjectId,
                ProjectMigrationJobId = migrationJob.Id,
                Status = status,
                ObjectJson = testExecutionJson,
                Details = details,
                EntityName = testExecution.Name,
            };
            await CreateObjectMigrationLogAsync(createObjectMigrationLog);
            _logger.LogInformation("TestExecution was {Status}: NewObjectIdentifier: {NewObjectIdentifier}, TestExecutionJson: {TestExecutionJson}", status, newObjectIdentifier, testExecutionJson);
        }
    }

    private async Task<Guid> CreateTestExecutionAsync(ProjectMigrationJobDto migrationJob, TestExecutionDto testExecution, ITestExecutionService testExecutionService)
    {
        // Retry.IfThrowsAsync reruns the whole lambda when it throws, so each attempt maps a fresh
        // command with a new CorrelationId. Only an exception that escapes the retries reaches the
        // caller's catch.
        return await Retry.IfThrowsAsync(
            async () =>
            {
                var command = _mapper.Map<CreateTestExecutionFromProjectImport>(testExecution);
                command.CorrelationId = Guid.NewGuid();
                command.ProjectId = migrationJob.ProjectId;

                var testExecutionCreated = await testExecutionService.CreateFromProjectImportAsync(command);

                // The cache entry maps the exported id to the created id and is written only after
                // the service call returns.
                SetNewObjectIdInCache(migrationJob, testExecution.Id, testExecutionCreated.Id);
                return testExecutionCreated.Id;
            },
            _logger);
    }
}
