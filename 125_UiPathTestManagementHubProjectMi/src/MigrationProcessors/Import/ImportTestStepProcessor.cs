/*
 * Imports test steps from the job's "objects/teststeps" JSON attachments into the target project.
 * Process marks the job in progress, fetches the attachments and hands them to
 * ImportTestStepsAsync. For each file that should run, that method opens a step log, deserializes
 * a TestStepsDto, imports every step and closes the log with a count. Each step's old test case id
 * is swapped for the new one recorded in the object migration log before creation, so test cases
 * imported earlier are needed; otherwise the step is logged as Skipped. Every step that reaches
 * creation gets an object migration log entry, whatever its outcome.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Services;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

/// <summary>
/// Handles the import of test steps during project migration.
/// </summary>
public class ImportTestStepProcessor : ImportObjectProcessorBase<ImportTestStepProcessor>, IProjectMigrationProcessor<ImportTestStepProcessor>
{
    public ImportTestStepProcessor(IProjectImportUtilities<ImportTestStepProcessor> importUtilities)
        : base(importUtilities)
    {
    }

    /// <summary>
    /// Used as the step name in every log message of this processor.
    /// </summary>
    protected override string _migrationStepName => nameof(ImportTestStepProcessor);

    /// <summary>
    /// Processes the migration job to import test steps.
    /// </summary>
    /// <param name="migrationJob">The migration job containing metadata.</param>
    /// <param name="migrationTaskContext">The background task migration context.</param>
    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation($"{{MigrationStepName}} started.", _migrationStepName);
        // The job is set to InProgress before any attachment is read, so the status changes even
        // when no files are found.
        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.InProgress
        });

        try
        {
            var testStepJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/teststeps");

            // A null list and an empty list both take the else branch, which only logs and does
            // not fail the job.
            if (testStepJsonFiles?.Any() == true)
            {
                await ImportTestStepsAsync(migrationJob, testStepJsonFiles, migrationTaskContext);
            }
            else
            {
                _logger.LogInformation($"No TestStep json files were found. Migration Job: {{migrationJob}}", migrationJob.ToString());
            }
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, ex.GetDetails());
            // Rethrowing skips the "finished" log below and passes the failure to the caller.
            throw;
        }

        _logger.LogInformation($"{{MigrationStepName}} finished.", _migrationStepName);
    }

    /// <summary>
    /// Imports test steps from JSON files.
    /// </summary>
    /// <param name="migrationJob">The migration job containing metadata.</param>
    /// <param name="testStepJsonFiles">The JSON files containing test step data.</param>
    /// <param name="context">Migration task context.</param>
    private async Task ImportTestStepsAsync(ProjectMigrationJobDto migrationJob, IEnumerable<ProjectMigrationAttachmentDto> testStepJsonFiles, ProjectMigrationBackgroundTaskContext context)
    {
        foreach (var attachment in testStepJsonFiles)
        {
            try
            {
                // A file judged not to need running gets no step log and is only reported as
                // skipped.
                var shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.TestStep, attachment.Folder, attachment.FileName);
                if (shouldExecuteStep)
                {
                    // The step log is opened before the file is read, so a failure while reading
                    // can still be recorded against it.
                    await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.TestStep, attachment.Folder, attachment.FileName);
                    var testSteps = await GetObjectsAsync<TestStepsDto>(attachment, context);
                    await ImportTestStepsInternalAsync(migrationJob, testSteps);
                    // The count falls back to 0 when the DTO or its TestSteps list is null.
                    await UpdateMigrationStepLogAsync(MigrationStatus.Succeeded, testSteps?.TestSteps?.Count() ?? 0);
                    _logger.LogInformation("Updated Migration Step log testSteps for file '{FileName}', size: {FileSize} bytes. Status: {Status}.",
                        attachment.FileName, attachment.FileSize, MigrationStatus.Succeeded);
                }
                else
                {
                    _logger.LogInformation("Skipped processing testSteps from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.",
                        attachment.FileName, attachment.Folder, attachment.FileSize);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in processing test set json file: {FileName}, Error: {ExceptionDetails}.", attachment.FileName, ex.GetDetails());
                // The step log is marked Failed with a zero count, and the rethrow ends the loop,
                // so the remaining files are not processed.
                await UpdateMigrationStepLogAsync(MigrationStatus.Failed, 0);
                throw;
            }
        }
    }

    /// <summary>
    /// Validates and imports multiple test steps.
    /// </summary>
    /// <param name="migrationJob">The migration job.</param>
    /// <param name="testSteps">The IEnumerable list of test steps to import.</param>
    private async Task ImportTestStepsInternalAsync(ProjectMigrationJobDto migrationJob, TestStepsDto testSteps)
    {
        // All test steps of one file share this single service instance.
        using var scope = _serviceScopeFactory.CreateScope();
        var serviceProvider = scope.ServiceProvider;
        // The service is resolved from a new scope that is disposed when this method returns.
        var testStepService = serviceProvider.GetRequiredService<ITestStepService>();

        // A null DTO or a null list yields no iterations rather than an exception.
        foreach (var testStep in testSteps?.TestSteps ?? Enumerable.Empty<TestStepDto>())
        {
            // Steps rejected here get no object migration log entry, only an information log.
            var shouldCreate = await ShouldCreateEntityAsync(migrationJob, MigrationEntityType.TestStep, testStep.Id, testStep.Description);

            if (shouldCreate)
            {
                await ValidateAndCreateTestStepAsync(migrationJob, testStep, testStepService);
            }
            else
            {
                _logger.LogInformation("TestStep was skipped: {TestStepJson}", testStep.ToString());
            }
        }
    }

    /// <summary>
    /// Validates preconditions and creates a new test step.
    /// </summary>
    /// <param name="migrationJob">The migration job.</param>
    /// <param name="testStep">The test step to create.</param>
    /// <param name="testStepService">The service to create test steps.</param>
    private async Task ValidateAndCreateTestStepAsync(ProjectMigrationJobDto migrationJob, TestStepDto testStep,
        ITestStepService testStepService)
    {
        var oldObjectIdentifier = testStep.Id;
        // The old test case id is kept because testStep.TestCaseId is overwritten below, and the
        // "not found" details message needs the original.
        var oldTestCaseId = testStep.TestCaseId;
        MigrationStatus status = MigrationStatus.InProgress;

        //Get new test case identifier from log
        var newObjectIdFromObjectMigrationLog =
            await GetNewObjectIdAsync(migrationJob, oldTestCaseId, MigrationEntityType.TestCase);

        // Create the new object
        Guid newObjectIdentifier = Guid.Empty;
        // Stays empty on success; it is filled only in the skip and error paths.
        string details = string.Empty;

        //serialize object for logging
        var testStepJson = testStep.ToString();

        // Creation errors are caught rather than rethrown, so one bad step is logged as Skipped
        // and the rest of the file still imports.
        try
        {
            // An empty or whitespace id means no new test case was recorded for the old one.
            if (!string.IsNullOrWhiteSpace(newObjectIdFromObjectMigrationLog))
            {
                // The DTO is changed in place so the mapped command carries the new test case id,
                // while testStepJson still holds the original values.
                testStep.TestCaseId = newObjectIdFromObjectMigrationLog;
                newObjectIdentifier = await CreateTestStepAsync(testStep, testStepService);
                // Caches the mapping from the old step id to the newly created id for this job.
                SetNewObjectIdInCache(migrationJob, testStep.Id, newObjectIdentifier);
                status = MigrationStatus.Succeeded;
            }
            else
            {
                status = MigrationStatus.Skipped;
                details = $"TestCase with Id: {oldTestCaseId} was not found.";
            }
        }
        catch (Exception ex)
        {
            // An exception is recorded as Skipped, not Failed, with the exception details placed
            // in the log entry.
            status = MigrationStatus.Skipped;
            details = ex.GetDetails(5000);
            _logger.LogError("Error in importing TestStep: {TestStepJson}. {ExceptionDetails}", testStepJson, details);
        }
        finally
        {
            //Save object migration state in the db
            var createObjectMigrationLog = new CreateObjectMigrationLog
            {
                EntityType = MigrationEntityType.TestStep,
                NewObjectIdentifier = status == MigrationStatus.Succeeded ? newObjectIdentifier.ToString() : string.Empty,
                OldObjectIdentifier = oldObjectIdentifier,
                ProjectId = migrationJob.ProjectId,
                ProjectMigrationJobId = migrationJob.Id,
                Status = status,
                ObjectJson = testStepJson,
                Details = details,
                EntityName = testStep.Description
            };
            // Runs in finally, so a log entry is written whether creation succeeded, was skipped
            // or threw; NewObjectIdentifier is empty unless the status is Succeeded.
            await CreateObjectMigrationLogAsync(createObjectMigrationLog);

            _logger.LogInformation("{EntityType} was {Status}: OldObjectIdentifier: {OldObjectIdentifier}, NewObjectIdentifier: {NewObjectIdentifier}, TestStepJson: {TestStepJson}",
                    MigrationEntityType.TestStep.ToString(), status.ToString(), oldObjectIdentifier, newObjectIdentifier, testStepJson);
        }
    }

    /// <summary>
    /// Creates a new test step.
    /// </summary>
    /// <param name="testStep">The test step to create.</param>
    /// <param name="testStepService">The service to create test steps.</param>
    /// <returns>The created test step identifier.</returns>
    private async Task<Guid> CreateTestStepAsync(TestStepDto testStep, ITestStepService testStepService)
    {
        // The whole body runs again on each retry, so every attempt maps a fresh command.
        return await Retry.IfThrowsAsync(async () =>
        {
            var command = _mapper.Map<CreateTestStep>(testStep);
            // Each attempt gets its own new CorrelationId.
            command.CorrelationId = Guid.NewGuid();
            var testStepCreated = await testStepService.CreateAsync(command);
            return testStepCreated.Id;
        }, _logger);
    }
}
