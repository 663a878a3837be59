/*
 * Imports test-set/test-case assignments from the JSON attachments under
 * "objects/testsettestcaseassignments" into the target project. Process marks the job in progress
 * and lists the attachments. Each attachment that ShouldExecuteStepAsync approves gets a step log,
 * is deserialized, and is walked assignment by assignment, and then the step log is closed with a
 * count. For each assignment, the old test set and test case ids are mapped to new ids through
 * GetNewObjectIdAsync, and only when both resolve is the assignment sent to ITestSetService under
 * Retry. Every assignment that reaches that stage writes an object migration log with Done or
 * Skipped status.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class ImportTestSetTestCaseAssignmentProcessor :
    ImportObjectProcessorBase<ImportTestSetTestCaseAssignmentProcessor>,
    IProjectMigrationProcessor<ImportTestSetTestCaseAssignmentProcessor>
{
    public ImportTestSetTestCaseAssignmentProcessor(IProjectImportUtilities<ImportTestSetTestCaseAssignmentProcessor> importUtilities)
        : base(importUtilities)
    {
    }

    /// <summary>
    /// Feeds the start, finish and error log messages of this step.
    /// </summary>
    protected override string _migrationStepName => nameof(ImportTestSetTestCaseAssignmentProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);

        // Runs before any attachment is read, so the job is marked in progress even when no files
        // are found or listing them throws.
        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.InProgress
        });

        try
        {
            var testSetTestCaseJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/testsettestcaseassignments");
            // A null list and an empty list are treated the same and end in an information log,
            // not an error.
            if (testSetTestCaseJsonFiles?.Any() == true)
            {
                await ImportTestSetTestCaseAssignmentsAsync(migrationJob, testSetTestCaseJsonFiles, migrationTaskContext);
            }
            else
            {
                _logger.LogInformation("No TestSetTestCaseAssignment files were found. Migration Job: {MigrationJob}",
                    migrationJob.ToString());
            }
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {Details}", _migrationStepName, ex.GetDetails());
            // Rethrows after logging so the caller sees the failure; the "finished" message is
            // then not written.
            throw;
        }
        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task ImportTestSetTestCaseAssignmentsAsync(
        ProjectMigrationJobDto migrationJob, IEnumerable<ProjectMigrationAttachmentDto> testSetTestCaseJsonFiles,
        ProjectMigrationBackgroundTaskContext context)
    {
        foreach (var attachment in testSetTestCaseJsonFiles)
        {
            try
            {
                // Decided per file from entity type, folder and file name; when false, the file is
                // only logged as skipped and is never downloaded or parsed.
                bool shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.TestAssignment,
                    attachment.Folder, attachment.FileName);
                if (shouldExecuteStep)
                {
                    // UpdateMigrationStepLogAsync below gets only a status and a count, so it acts
                    // on the step log opened here, and this call must come first.
                    await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.TestAssignment,
                        attachment.Folder, attachment.FileName);
                    var testSetTestCaseAssignments = await GetObjectsAsync<TestSetTestCaseAssignmentsDto>(attachment, context);
                    await ImportTestSetTestCaseAssignmentsInternalAsync(migrationJob, testSetTestCaseAssignments);
                    // Counts every entry in the file, including ones later skipped: a file of 10
                    // assignments with 3 unresolved ids still records 10, and a null DTO or list
                    // records 0.
                    await UpdateMigrationStepLogAsync(MigrationStatus.Done,
                        testSetTestCaseAssignments?.TestSetTestCaseAssignments == null ? 0 :
                        testSetTestCaseAssignments.TestSetTestCaseAssignments.Count());
                    _logger.LogInformation(
                        "Updated Migration Step log TestSetTestCaseAssignments for file '{FileName}', size: {FileSize} bytes. Status: {Status}.",
                        attachment.FileName, attachment.FileSize, MigrationStatus.Done);
                }
                else
                {
                    _logger.LogInformation(
                        "Skipped processing TestSetTestCaseAssignments from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.",
                        attachment.FileName, attachment.Folder, attachment.FileSize);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in processing TestSetTestCaseAssignments json file: {FileName}, Error: {ExceptionDetails}.",
                    attachment.FileName, ex.GetDetails());
                // The file's step log becomes Failed with count 0, and the rethrow stops the loop,
                // so later attachments are not processed.
                await UpdateMigrationStepLogAsync(MigrationStatus.Failed, 0);
                throw;
            }
        }
    }


    private async Task ImportTestSetTestCaseAssignmentsInternalAsync(
        ProjectMigrationJobDto migrationJob,
        TestSetTestCaseAssignmentsDto testSetTestCaseAssignments)
    {
        
        // One DI scope per file; the ITestSetService resolved from it is used for every assignment
        // in the file and is disposed when the method returns.
        using var scope = _serviceScopeFactory.CreateScope();
        var testSetService = scope.ServiceProvider.GetRequiredService<ITestSetService>();
        // A null DTO or a null list yields an empty loop rather than a NullReferenceException.
        foreach (var testSetTestCaseAssignment in testSetTestCaseAssignments?.TestSetTestCaseAssignments
            ?? Enumerable.Empty<TestSetTestCaseAssignmentDto>())
        {
            // The identifier built here is both the key checked by ShouldCreateEntityAsync and the
            // old identifier stored in the object migration log.
            string oldObjectIdentifier = GetObjectIdString(testSetTestCaseAssignment);
            // Assignments carry no display name, so an empty name is passed.
            bool shouldCreate = await ShouldCreateEntityAsync(migrationJob,
                MigrationEntityType.TestAssignment, oldObjectIdentifier, "");
            if (shouldCreate)
            {
                await ValidateAndCreateTestSetTestCaseAssignmentAsync(migrationJob, testSetTestCaseAssignment, testSetService, oldObjectIdentifier);
            }
            else
            {
                _logger.LogInformation(
                    "TestSetTestCaseAssignment was skipped: {TestSetTestCaseAssignmentJson}",
                    testSetTestCaseAssignment.ToString());
            }
        }
    }

    private async Task ValidateAndCreateTestSetTestCaseAssignmentAsync(
        ProjectMigrationJobDto migrationJob, TestSetTestCaseAssignmentDto testSetTestCaseAssignment,
        ITestSetService testSetService, string oldObjectIdentifier)
    {
        string newObjectIdentifier = string.Empty;
        string testSetTestCaseAssignmentJson = testSetTestCaseAssignment.ToString();
        string oldTestCaseId = testSetTestCaseAssignment.TestCaseId;
        string oldTestSetId = testSetTestCaseAssignment.TestSetId;
        // These lookups sit outside the try, so a throw here skips the object log and propagates
        // to the per-file catch, failing the whole file.
        var newTestSetId = await GetNewObjectIdAsync(migrationJob, oldTestSetId,
            MigrationEntityType.TestSet);
        var newTestCaseId = await GetNewObjectIdAsync(migrationJob, oldTestCaseId,
            MigrationEntityType.TestCase);

        MigrationStatus status = MigrationStatus.InProgress;
        string details = string.Empty;
        try
        {
            // Both ids must resolve; one missing id is enough to skip the assignment without
            // calling the service.
            if (!newTestSetId.IsNullOrWhiteSpace() &&
                !newTestCaseId.IsNullOrWhiteSpace())
            {
                // Set only on this branch, so skipped assignments are logged with an empty new
                // identifier.
                newObjectIdentifier =
                    GetObjectIdString(newTestSetId, newTestCaseId);
                // Guid.Parse throws on a non-Guid string; the catch below turns that into a
                // Skipped entry rather than a file failure.
                var request = new AssignTestCasesToTestSetDto
                {
                    TestSetId = Guid.Parse(newTestSetId),
                    TestCaseIds = new Guid[] { Guid.Parse(newTestCaseId) }
                };
                await CreateTestSetTestCaseAssignmentsAsync(request, testSetService);
                status = MigrationStatus.Done;
            }
            else
            {
                status = MigrationStatus.Skipped;
                details = GetErrorMessage(newTestSetId, newTestCaseId);
            }
        }
        catch (Exception ex)
        {
            // Service or parse errors mark only this assignment as Skipped, and the loop continues
            // with the next one.
            status = MigrationStatus.Skipped;
            details = ex.GetDetails(5000);
            _logger.LogError("Error in importing TestSetTestCaseAssignment: {TestSetTestCaseAssignmentJson}. {ExceptionDetails}",
                testSetTestCaseAssignmentJson, details);
        }
        finally
        {
            // add to objectmigrationlogs
            var log = new CreateObjectMigrationLog()
            {
                EntityType = MigrationEntityType.TestAssignment,
                NewObjectIdentifier = newObjectIdentifier,
                OldObjectIdentifier = oldObjectIdentifier,
                ProjectId = migrationJob.ProjectId,
                ProjectMigrationJobId = migrationJob.Id,
                Status = status,
                ObjectJson = testSetTestCaseAssignmentJson,
                Details = details,
                EntityName = string.Empty
            };
            // Runs in finally, so Done, Skipped and caught-exception outcomes all leave exactly
            // one object log per attempted assignment.
            await CreateObjectMigrationLogAsync(log);
            _logger.LogInformation(
                "TestSet was {Status}: NewObjectIdentifier: {NewObjectIdentifier}, testSetJson: {TestSetJson}",
                status, newObjectIdentifier, testSetTestCaseAssignmentJson);
        }
    }

    private async Task CreateTestSetTestCaseAssignmentsAsync(
        AssignTestCasesToTestSetDto commandDto, ITestSetService testSetService)
    {
        // The mapping and CorrelationId are inside the retried lambda, so each attempt sends a
        // freshly mapped command with a new CorrelationId.
        await Retry.IfThrowsAsync(
            async () =>
            {
                var command = _mapper.Map<AssignTestCasesToTestSet>(commandDto);
                command.CorrelationId = Guid.NewGuid();
                await testSetService.AssignTestCaseAsync(command);
            }
            , _logger
        );
    }

    /// <summary>
    /// Builds the skip reason: with both ids blank, both messages are collected and joined by
    /// JoinWithSingleQuotes with ", " as the separator.
    /// </summary>
    private string GetErrorMessage(string newTestSetId, string newTestCaseId)
    {
        var errors = new List<string>();
        if (newTestSetId.IsNullOrWhiteSpace())
        {
            errors.Add("Test set in this assignment was not imported.");
        }
        if (newTestCaseId.IsNullOrWhiteSpace())
        {
            errors.Add("Test case in this assignment was not imported.");
        }
        return errors.JoinWithSingleQuotes(", ");
    }
}
