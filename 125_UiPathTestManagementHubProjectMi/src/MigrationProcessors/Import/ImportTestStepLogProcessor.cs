/*
 * Imports test step logs from the JSON attachments under "objects/teststeplogs", using the same
 * per-file flow of step log, deserialization, per-item import and count update. Each step log's
 * old test case log id must map to a new id, or the item is skipped. The test step id is optional:
 * a blank or unmapped id becomes null with a note in the details, and the log is still created. A
 * created log's new id is cached against its old id, and every item reaching validation writes an
 * object migration log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class ImportTestStepLogProcessor :
    ImportObjectProcessorBase<ImportTestStepLogProcessor>,
    IProjectMigrationProcessor<ImportTestStepLogProcessor>
{
    public ImportTestStepLogProcessor(IProjectImportUtilities<ImportTestStepLogProcessor> importUtilities)
        : base(importUtilities)
    {
    }

    protected override string _migrationStepName => nameof(ImportTestStepLogProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);

        // Marks the job in progress before listing files, even if none are found.
        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.InProgress
        });

        try
        {
            var testStepLogJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/teststeplogs");
            // Null and empty attachment lists both end in an information log only.
            if (testStepLogJsonFiles?.Any() == true)
            {
                await ImportTestStepLogsAsync(migrationJob, testStepLogJsonFiles, migrationTaskContext);
            }
            else
            {
                _logger.LogInformation("No TestStepLog json files were found. Migration Job: {MigrationJob}",
                    migrationJob.ToString());
            }
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, ex.GetDetails());
            throw;
        }
        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task ImportTestStepLogsAsync(
        ProjectMigrationJobDto migrationJob, IEnumerable<ProjectMigrationAttachmentDto> testStepLogJsonFiles,
        ProjectMigrationBackgroundTaskContext context)
    {
        foreach (var attachment in testStepLogJsonFiles)
        {
            try
            {
                // When false, the file is logged as skipped and its contents are never read.
                var shouldExecute = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.TestStepLog,
                    attachment.Folder, attachment.FileName);
                if (shouldExecute)
                {
                    // Must precede UpdateMigrationStepLogAsync, which receives only status and
                    // count and updates the step log opened here.
                    await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.TestStepLog,
                        attachment.Folder, attachment.FileName);
                    var testStepLogs = await GetObjectsAsync<TestStepLogsDto>(attachment, context);
                    await ImportTestStepLogsInternalAsync(migrationJob, testStepLogs);
                    // Records the number of entries in the file, whether created or skipped; a
                    // null DTO or list gives 0.
                    await UpdateMigrationStepLogAsync(MigrationStatus.Done,
                        testStepLogs?.TestStepLogs == null ? 0 :
                        testStepLogs.TestStepLogs.Count());
                    _logger.LogInformation(
                        "Updated Migration Step log testStepLogs for file '{FileName}', size: {FileSize} bytes. Status: {Status}.",
                        attachment.FileName, attachment.FileSize, MigrationStatus.Done);
                }
                else
                {
                    _logger.LogInformation(
                        "Skipped processing testStepLogs from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.",
                        attachment.FileName, attachment.Folder, attachment.FileSize);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in processing TestStepLog json file: {FileName}, Error: {ExceptionDetails}.",
                    attachment.FileName, ex.GetDetails());
                // Marks this file Failed with count 0; the rethrow ends the loop, so remaining
                // files are left unprocessed.
                await UpdateMigrationStepLogAsync(MigrationStatus.Failed, 0);
                throw;
            }
        }
    }

    private async Task ImportTestStepLogsInternalAsync(
        ProjectMigrationJobDto migrationJob,
        TestStepLogsDto testStepLogs)
    {
        // The scope and its ITestStepLogService live for one file and are disposed on return.
        using var scope = _serviceScopeFactory.CreateScope();
        var testStepLogService = scope.ServiceProvider.GetRequiredService<ITestStepLogService>();
        foreach (var testStepLog in testStepLogs?.TestStepLogs ?? Enumerable.Empty<TestStepLogDto>())
        {
            // The exported Id is the old identifier checked here, and Description serves as the
            // entity name.
            bool shouldCreate = await ShouldCreateEntityAsync(migrationJob,
                MigrationEntityType.TestStepLog, testStepLog.Id, testStepLog.Description);
            if (shouldCreate)
            {
                await ValidateAndCreateTestStepLogAsync(migrationJob, testStepLog, testStepLogService);
            }
            else
            {
                _logger.LogInformation(
                    "TestStepLog was skipped: {TestStepLogJson}",
                    testStepLog.ToString());
            }
        }
    }

    private async Task ValidateAndCreateTestStepLogAsync(
        ProjectMigrationJobDto migrationJob, TestStepLogDto testStepLog,
        ITestStepLogService testStepLogService)
    {
        string testStepLogJson = testStepLog.ToString();
        string oldObjectIdentifier = testStepLog.Id;
        string oldTestCaseLogId = testStepLog.TestCaseLogId;
        string oldTestStepId = testStepLog.TestStepId;
        // The lookups are outside the try; if one throws, no object log is written and the error
        // fails the whole file.
        string newTestCaseLogIdFromObjectMigrationLog = await GetNewObjectIdAsync(migrationJob,
            oldTestCaseLogId, MigrationEntityType.TestCaseLog);
        // A blank or empty-Guid step id is not looked up and goes straight to the "not found"
        // branch below.
        string newTestStepIdFromObjectMigrationLog = oldTestStepId.IsNullOrWhiteSpace() || oldTestStepId.IsEmptyGuid()
            ? string.Empty : await GetNewObjectIdAsync(migrationJob, oldTestStepId, MigrationEntityType.TestStep);
        MigrationStatus status = MigrationStatus.InProgress;
        List<string> errors = new List<string>();
        var newObjectIdentifier = Guid.Empty;
        string details = string.Empty;
        try
        {
            // Only a missing test case log causes a skip; a missing test step adds a note but does
            // not.
            bool shouldSkip = ValidateNewTestCaseLogId(newTestCaseLogIdFromObjectMigrationLog,
                oldTestCaseLogId, errors);
            if (newTestStepIdFromObjectMigrationLog.IsNullOrWhiteSpace())
            {
                // Example: an unmapped step id leaves TestStepId null and adds "TestStep with Id:
                // X was not found in the Project." to the details of a log that is still created.
                newTestStepIdFromObjectMigrationLog = null;
                errors.Add("TestStep with Id: " + oldTestStepId + " was not found in the Project.");
            }

            if (!shouldSkip)
            {
                // Overwrites the DTO in place; testStepLogJson was captured earlier, so the object
                // log keeps the exported ids.
                testStepLog.TestCaseLogId = newTestCaseLogIdFromObjectMigrationLog;
                testStepLog.TestStepId = newTestStepIdFromObjectMigrationLog;
                newObjectIdentifier = await CreateTestStepLogAsync(testStepLog, testStepLogService);
                // Records the old-to-new id mapping for this job after a successful create.
                SetNewObjectIdInCache(migrationJob, oldObjectIdentifier, newObjectIdentifier);
                status = MigrationStatus.Done;   
            }
            else
            {
                status = MigrationStatus.Skipped;
            }
            // Details can be non-empty even on Done, holding the missing-test-step note.
            details = string.Join(Environment.NewLine, errors.ToArray());
            
        }
        catch (Exception ex)
        {
            // A create or mapping failure marks only this item Skipped, and processing moves to
            // the next step log.
            status = MigrationStatus.Skipped;
            details = ex.GetDetails(5000);
            _logger.LogError("Error in importing TestStepLog: {TestStepLogJson}. {ExceptionDetails}", 
                testStepLogJson, details);
        }
        finally
        {
            // add to objectmigrationlogs
            var log = new CreateObjectMigrationLog()
            {
                EntityType = MigrationEntityType.TestStepLog,
                NewObjectIdentifier = status == MigrationStatus.Done ? newObjectIdentifier.ToString() : string.Empty,
                OldObjectIdentifier = oldObjectIdentifier,
                ProjectId = migrationJob.ProjectId,
                ProjectMigrationJobId = migrationJob.Id,
                Status = status,
                ObjectJson = testStepLogJson,
                Details = details,
                EntityName = testStepLog.Description
            };
            await CreateObjectMigrationLogAsync(log);
            _logger.LogInformation(
               "{EntityType} was {Status}: OldObjectIdentifier: {OldObjectIdentifier}, NewObjectIdentifier: {NewObjectIdentifier}, TestStepLogJson: {TestStepLogJson}",
               nameof(MigrationEntityType.TestStepLog), status.ToString(), oldObjectIdentifier, newObjectIdentifier, testStepLogJson);
        }
        
    }

    /// <summary>
    /// Returns true and appends a message when the mapped test case log id is null or whitespace,
    /// and returns false otherwise.
    /// </summary>
    private bool ValidateNewTestCaseLogId(string newTestCaseLogId, string oldTestCaseLogId, List<string> errors)
    {
        var shouldSkip = false;
        if (newTestCaseLogId.IsNullOrWhiteSpace())
        {
            shouldSkip = true;
            errors.Add("TestCaseLog with Id: " + oldTestCaseLogId + " was not found in the Project.");
        }

        return shouldSkip;
    }

    private async Task<Guid> CreateTestStepLogAsync(TestStepLogDto testStepLog, ITestStepLogService testStepLogService)
    {
        return await Retry.IfThrowsAsync(
            async () =>
            {
                // Clears the exported id on the DTO and command inside the retried lambda, so
                // every attempt sends Guid.Empty, and the id returned by CreateAsync is the one
                // recorded; oldObjectIdentifier was read beforehand and is unaffected.
                testStepLog.Id = Guid.Empty.ToString();
                var command = _mapper.Map<CreateTestStepLog>(testStepLog);
                command.Id = Guid.Empty;
                command.CorrelationId = Guid.NewGuid();
                var testStepLogCreated = await testStepLogService.CreateAsync(command);
                return testStepLogCreated.Id;
            }
            , _logger
        );
    }
}
