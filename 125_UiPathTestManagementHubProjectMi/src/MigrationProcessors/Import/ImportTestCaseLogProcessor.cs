/*
 * Imports test case logs from a migration package into the target project. Process marks the job
 * InProgress, collects the JSON files under "objects/testcaselogs" and passes them to
 * ImportTestCaseLogsAsync, which keeps a step log per file and hands each file's deserialized logs
 * to the per-log routine. Each log has its test case, execution and defect ids swapped for ids
 * mapped earlier through GetNewObjectIdAsync. A log whose execution has no mapping is marked
 * Skipped, and every log that reaches ValidateAndCreateTestCaseLogAsync gets an object migration
 * log written in a finally block.
 */
using TestCaseLogDto = UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs.TestCaseLogDto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class ImportTestCaseLogProcessor :
    ImportObjectProcessorBase<ImportTestCaseLogProcessor>,
    IProjectMigrationProcessor<ImportTestCaseLogProcessor>
{
    public ImportTestCaseLogProcessor(IProjectImportUtilities<ImportTestCaseLogProcessor> importUtilities) : base(importUtilities)
    {

    }

    /// <summary>
    /// Used as the step name in the started, finished and error log messages.
    /// </summary>
    protected override string _migrationStepName => nameof(ImportTestCaseLogProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
        // The job is set to InProgress before any file is read, so it shows that status even when
        // no files are found.
        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.InProgress
        });

        try
        {
            IEnumerable<ProjectMigrationAttachmentDto> testCaseLogJsonFiles =
                await GetAllObjectsAsync(migrationJob, "objects/testcaselogs");
            // A null result and an empty sequence both fall to the else branch, which only logs
            // that nothing was found.
            if (testCaseLogJsonFiles?.Any() == true)
            {
                await ImportTestCaseLogsAsync(migrationJob, testCaseLogJsonFiles, migrationTaskContext);
            }
            else
            {
                _logger.LogInformation("No TestCaseLog json files were found. Migration Job: {MigrationJob}", migrationJob.ToString());
            }
        }
        catch (Exception e)
        {
            _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, e.GetDetails());
            // Rethrown after logging, so the caller sees the failure and the "finished" message is
            // never written.
            throw;
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task ImportTestCaseLogsAsync(ProjectMigrationJobDto migrationJob, IEnumerable<ProjectMigrationAttachmentDto> testCaseLogJsonFiles, ProjectMigrationBackgroundTaskContext context)
    {
        foreach (var attachment in testCaseLogJsonFiles)
        {
            try
            {
                // Decided per file by folder and file name; when false the file is only logged as
                // skipped and no step log is created.
                var shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.ObjectProcessed,
                    attachment.Folder, attachment.FileName);

                if (shouldExecuteStep)
                {
                    // The step log is opened before the file is read and closed as Done with a
                    // count afterwards; on failure the catch below sets it to InProgress instead.
                    await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.ObjectProcessed, attachment.Folder, attachment.FileName);

                    var testCaseLogs = await GetObjectsAsync<TestCaseLogsDto>(attachment, context);
                    await ImportTestCaseLogsInternalAsync(migrationJob, testCaseLogs);

                    // The count falls back to 0 when the DTO or its list is null, e.g. an empty
                    // file reports Done with 0.
                    await UpdateMigrationStepLogAsync(MigrationStatus.Done, testCaseLogs?.TestCaseLogs?.Count() ?? 0);

                    _logger.LogInformation("Updated Migration Step log testCaseLogs for file '{FileName}', size: {FileSize} bytes. Status: {Status}.",
                        attachment.FileName, attachment.FileSize, MigrationStatus.Done);
                }
                else
                {
                    _logger.LogInformation("Skipped processing testCaseLogs from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.",
                        attachment.FileName, attachment.Folder, attachment.FileSize);
                }
            }
            catch (Exception e)
            {
                _logger.LogError("Error in processing TestCaseLog json file: {FileName}, Error: {ExceptionMessage}",
                    attachment.FileName, e.GetDetails());

                await UpdateMigrationStepLogAsync(MigrationStatus.InProgress);

                // Rethrowing ends the loop, so any files after the failing one are not processed.
                throw;
            }
        }
    }

    private async Task ImportTestCaseLogsInternalAsync(ProjectMigrationJobDto migrationJob, TestCaseLogsDto? testCaseLogs)
    {
        // One scope per file; the service resolved here is shared by all logs in the file and
        // disposed when this method returns.
        using var serviceScope = _serviceScopeFactory.CreateScope();
        var testCaseLogService = serviceScope.ServiceProvider.GetRequiredService<ITestCaseLogService>();

        foreach (var testCaseLog in testCaseLogs?.TestCaseLogs ?? Enumerable.Empty<TestCaseLogDto>())
        {
            // Checked against the log's old Id; when false the log is only written to the logger,
            // with no object migration log.
            bool shouldCreate = await ShouldCreateEntityAsync(migrationJob, MigrationEntityType.ObjectProcessed, testCaseLog.Id, "");

            if (shouldCreate)
            {
                await ValidateAndCreateTestCaseLogAsync(migrationJob, testCaseLog, testCaseLogService);
            }
            else
            {
                _logger.LogInformation("TestCaseLog was skipped: {TestCaseLogJson}", testCaseLog.ToString());
            }
        }
    }

    private async Task ValidateAndCreateTestCaseLogAsync(ProjectMigrationJobDto migrationJob, TestCaseLogDto testCaseLog, ITestCaseLogService testCaseLogService)
    {
        // Serialized before the ids are rewritten below, so the migration log stores the log as it
        // came from the package.
        string testCaseLogJson = testCaseLog.ToString();
        string oldObjectIdentifier = testCaseLog.Id;
        MigrationStatus status = MigrationStatus.Pending;
        List<string> errors = new List<string>();
        // Stays empty when the source defect id is blank or an empty GUID, so the created log then
        // gets an empty DefectId.
        var newDefectId = string.Empty;
        // These lookups run outside the try, so an exception here skips the finally block's
        // migration log and propagates to the per-file catch.
        var newTestCaseId = await GetNewObjectIdAsync(migrationJob, testCaseLog.TestCaseId, MigrationEntityType.TestCase);
        var newTestExecutionId = await GetNewObjectIdAsync(migrationJob, testCaseLog.TestExecutionId, MigrationEntityType.ExecutionProcessed);

        if (!testCaseLog.DefectId.IsNullOrWhiteSpace() && !testCaseLog.DefectId.IsEmptyGuid())
        {
            newDefectId = await GetNewObjectIdAsync(migrationJob, testCaseLog.DefectId, MigrationEntityType.Defect);
        }

        Guid newObjectIdentifier = Guid.Empty;
        string details = string.Empty;

        try
        {
            // A missing test case mapping is tolerated by falling back to the old id, whereas a
            // missing execution mapping skips the log.
            string testCaseId = ValidateNewTestCaseId(newTestCaseId, testCaseLog.TestCaseId, errors);
            var shouldSkip = ValidateNewTestExecutionId(newTestExecutionId, errors);

            if (shouldSkip)
            {
                status = MigrationStatus.Skipped;
            }
            else
            {
                // The DTO is rewritten in place before mapping, so the command is built from the
                // new ids.
                testCaseLog.TestCaseId = testCaseId;
                testCaseLog.TestExecutionId = newTestExecutionId;
                testCaseLog.DefectId = newDefectId;

                newObjectIdentifier = await CreateTestCaseLogAsync(migrationJob, testCaseLog, testCaseLogService);
                status = MigrationStatus.Done;
            }

            // For a created log whose test case was not mapped, details carry the fallback
            // message; with no errors it is an empty string.
            details = string.Join(Environment.NewLine, errors.ToArray());
        }
        catch (Exception e)
        {
            // Creation errors are not rethrown: the log is marked Skipped, details are capped
            // through GetDetails(5000), and the loop goes on to the next log.
            status = MigrationStatus.Skipped;
            details = e.GetDetails(5000);
            _logger.LogError("Error in importing testCaseLog: {testCaseLogJson}. {ExceptionDetails}", testCaseLogJson, details);
        }
        finally
        {
            // Runs on every path after the try starts; NewObjectIdentifier is filled only for
            // Done, otherwise it is an empty string.
            CreateObjectMigrationLog createObjectMigrationLog = new()
            {
                EntityType = MigrationEntityType.ObjectProcessed,
                NewObjectIdentifier = status == MigrationStatus.Done ? newObjectIdentifier.ToString() : string.Empty,
                OldObjectIdentifier = oldObjectIdentifier,
                ProjectId = migrationJob.ProjectId,
                ProjectMigrationJobId = migrationJob.Id,
                Status = status,
                ObjectJson = testCaseLogJson,
                Details = details,
                EntityName = string.Empty
            };

            await CreateObjectMigrationLogAsync(createObjectMigrationLog);
            // Written on skipped paths too, where newObjectIdentifier is still Guid.Empty.
            _logger.LogInformation("TestCaseLog was imported: NewObjectIdentifier: {NewObjectIdentifier}, TestCaseLogJson: {TestCaseLogJson}", newObjectIdentifier, testCaseLogJson);
        }
    }

    /// <summary>
    /// Returns the mapped id, or the old id with an error note when the mapping is null or
    /// whitespace.
    /// </summary>
    private string ValidateNewTestCaseId(string newTestCaseId, string oldTestCaseId, List<string> errors)
    {
        if (newTestCaseId.IsNullOrWhiteSpace())
        {
            errors.Add($"TestCase was not found in the project. Using old test case Id from the test case in the dump package.");
            return oldTestCaseId;
        }

        return newTestCaseId;
    }

    /// <summary>
    /// Returns true, after adding an error, when the mapped execution id is null or whitespace.
    /// </summary>
    private bool ValidateNewTestExecutionId(string newTestExecutionId, List<string> errors)
    {
        bool shouldSkip = false;

        if (newTestExecutionId.IsNullOrWhiteSpace())
        {
            errors.Add($"TestExecution was not found in the project.");
            shouldSkip = true;
        }

        return shouldSkip;
    }

    private async Task<Guid> CreateTestCaseLogAsync(ProjectMigrationJobDto migrationJob, TestCaseLogDto testCaseLog,
        ITestCaseLogService testCaseLogService)
    {
        // The whole body is inside Retry.IfThrowsAsync, so each attempt maps a fresh command with
        // its own CorrelationId.
        return await Retry.IfThrowsAsync(async () =>
        {
            var command = _mapper.Map<CreateTestCaseLogFromProjectImport>(testCaseLog);
            command.CorrelationId = Guid.NewGuid();

            var testCaseLogCreated = await testCaseLogService.CreateFromProjectImportAsync(command);
            // Stores the old-to-new id pair in the cache for this job once the service has
            // returned the created log.
            SetNewObjectIdInCache(migrationJob, testCaseLog.Id, testCaseLogCreated.Id);
            return testCaseLogCreated.Id;
        }, _logger);
    }
}
