/*
 * Imports test cases from a migration package into the target project. Process sets the job
 * status, lists the JSON files under "objects/testcases" and, for each file the base class says to
 * execute, opens a step log, reads the file's test cases, creates each eligible one and closes the
 * step as Completed with the file's test case count. Every test case that reaches creation gets an
 * object migration log, whether it succeeds or fails. A failure while creating one test case is
 * logged as Failed and the loop moves on. An error elsewhere in a file marks the step Aborted and
 * is rethrown, which ends the whole step. Automation fields are nulled before creation unless the
 * import options ask to preserve them; when they are kept and the service rejects a duplicate
 * automation id, the test case is created again without them, then labelled, and the old values
 * are stored as custom fields.
 */
using TestCaseDto = UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs.TestCaseDto;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

/// <summary>
/// Migration step for test cases, resolved through IProjectMigrationProcessor and built on the
/// shared import base, which supplies logging, services, mapping and step-log helpers.
/// </summary>
public class ImportTestCaseProcessor : ImportObjectProcessorBase<ImportTestCaseProcessor>, IProjectMigrationProcessor<ImportTestCaseProcessor>
{
    public ImportTestCaseProcessor(IProjectImportUtilities<ImportTestCaseProcessor> importUtilities) : base(
        importUtilities)
    {
    }

    /// <summary>
    /// Name used in the start, finish and error log entries of this step.
    /// </summary>
    protected override string _migrationStepName => "ImportTestCaseProcessor";

    public async Task Process(ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
        // The job status is switched to ImportingTestCases before any file is read, so it changes
        // even when no files are found.
        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id, Status = MigrationJobStatus.ImportingTestCases
        });
        try
        {
            var testCaseJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/testcases");
            // A null or empty file list is not an error: it is logged and the step finishes
            // normally.
            if (testCaseJsonFiles?.Any() == true)
            {
                await ImportTestCasesAsync(migrationJob, testCaseJsonFiles, migrationTaskContext);
            }
            else
            {
                _logger.LogInformation("No test case json files were found. Migration Job: {MigrationJob}",
                    migrationJob.ToString());
            }
        }
        catch (Exception e)
        {
            _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, e.GetDetails());
            // Rethrown after logging so the caller sees this step as failed.
            throw;
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task ImportTestCasesAsync(ProjectMigrationJobDto migrationJob,
        IEnumerable<ProjectMigrationAttachmentDto> testCaseJsonFiles, ProjectMigrationBackgroundTaskContext context)
    {
        foreach (var attachment in testCaseJsonFiles)
        {
            try
            {
                // Decides per file, from its folder and file name, whether to process it; skipped
                // files get no step log and are not read.
                var shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.TestCase,
                    attachment.Folder, attachment.FileName);
                if (shouldExecuteStep)
                {
                    // UpdateMigrationStepLogAsync below receives only a status and a count, so it
                    // relies on the step log opened here for this file.
                    await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.TestCase, attachment.Folder,
                        attachment.FileName);
                    var testCases = await GetObjectsAsync<TestCasesDto>(attachment, context);
                    await ImportTestCasesInternalAsync(migrationJob, testCases);
                    // The count is every test case in the file, including skipped or failed ones;
                    // for example, a file with 3 test cases records 3, and a file whose TestCases
                    // is null records 0.
                    await UpdateMigrationStepLogAsync(MigrationStatus.Completed, testCases?.TestCases == null ? 0 : testCases.TestCases.Count());
                    _logger.LogInformation(
                        "Updated Migration Step log testcases for file '{FileName}', size: {FileSize} bytes. Status: {Status}.",
                        attachment.FileName, attachment.FileSize, MigrationStatus.Completed);
                }
                else
                {
                    _logger.LogInformation(
                        "Skipped processing testcases from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.",
                        attachment.FileName, attachment.Folder, attachment.FileSize);
                }
            }
            catch (Exception e)
            {
                _logger.LogError("Error in processing test case json file: {FileName}, Error: {ExceptionDetails}.",
                    attachment.FileName, e.GetDetails());
                // Any exception for this file, including one from the skip check or from reading
                // the file, marks the step Aborted with 0; the rethrow then stops the loop, so
                // later files are not processed.
                await UpdateMigrationStepLogAsync(MigrationStatus.Aborted, 0);
                throw;
            }
        }
    }

    private async Task ImportTestCasesInternalAsync(ProjectMigrationJobDto migrationJob, TestCasesDto testCases)
    {
        // One scope per file, so every test case in the file shares the same ITestCaseService
        // instance.
        using var scope = _serviceScopeFactory.CreateScope();
        var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();
        // A null DTO or null TestCases list yields no iterations instead of throwing.
        foreach (var testCase in testCases?.TestCases ?? Enumerable.Empty<TestCaseDto>())
        {
            // Eligibility is checked per test case by its old Id and Name; skipped ones get no
            // object migration log.
            var shouldCreate =
                await ShouldCreateEntityAsync(migrationJob, MigrationEntityType.TestCase, testCase.Id, testCase.Name);
            if (shouldCreate)
            {
                await ValidateAndCreateTestCaseAsync(migrationJob, testCase, testCaseService);
            }
            else
            {
                _logger.LogInformation("TestCase was skipped: {TestCaseJson}", testCase.ToString());
            }
        }
    }

    private async Task ValidateAndCreateTestCaseAsync(
        ProjectMigrationJobDto migrationJob,
        TestCaseDto testCase,
        ITestCaseService testCaseService)
    {
        // Captured before the automation fields can be nulled below, so the migration log keeps
        // the test case as it arrived.
        var testCaseJson = testCase.ToString();
        var oldObjectIdentifier = testCase.Id;
        var status = MigrationStatus.InProgress;
        Guid? newObjectIdentifier = null;
        var details = string.Empty;

        try
        {
            var importJobOptions = ProjectMigrationHelper.GetProjectImportJobOptions(migrationJob);
            // Null options count as not preserving automation information.
            if (importJobOptions?.PreserveAutomationInformation != true)
            {
                testCase.AutomationId = null;
                testCase.AutomationProjectName = null;
                testCase.AutomationTestCaseName = null;
                // TryCreateTestCaseAsync returns null only for the duplicate automation id error
                // and rethrows any other, which lands in the catch below.
                newObjectIdentifier = await TryCreateTestCaseAsync(migrationJob, testCase, testCaseService);
            }
            else
            {
                (newObjectIdentifier, details) =
                    await TryCreateTestCaseWithAutomationAsync(migrationJob, testCase, testCaseService);
            }

            // Reached only when creation did not throw.
            status = MigrationStatus.Completed;
        }
        catch (Exception exception)
        {
            status = MigrationStatus.Failed;
            // The error text becomes the log details and replaces any details from the automation
            // path.
            details = exception.GetDetails(5000);
            _logger.LogError("Error in importing testcase: {TestCaseJson}. {ExceptionDetails}", testCase.ToString(),
                details);
        }
        finally
        {
            // Runs in finally, so exactly one object migration log is written for this test case;
            // the new identifier is recorded only when the status is Completed.
            var createObjectMigrationLog = new CreateObjectMigrationLog
            {
                EntityType = MigrationEntityType.TestCase,
                NewObjectIdentifier = status == MigrationStatus.Completed ? newObjectIdentifier.ToString() : string.Empty,
                OldObjectIdentifier = oldObjectIdentifier,
                ProjectId = migrationJob.ProjectId,
                ProjectMigrationJobId = migrationJob.Id,
                Status = status,
                ObjectJson = testCaseJson,
                Details = details,
                EntityName = testCase.Name
            };
            await CreateObjectMigrationLogAsync(createObjectMigrationLog);
            _logger.LogInformation(
                "TestCase was {Status}: NewObjectIdentifier: {NewObjectIdentifier}, TestCaseJson: {TestCaseJson}",
                status.ToString(), newObjectIdentifier, testCaseJson);
        }
    }

    private async Task<Guid> CreateTestCaseAsync(ProjectMigrationJobDto migrationJob, TestCaseDto testCase,
        ITestCaseService testCaseService)
    {
        // Retried only for exceptions ShouldRetry accepts; each attempt maps a fresh command with
        // a new CorrelationId.
        return await Retry.IfThrowsAsync(async () =>
        {
            var createTestCaseCommand =
                _mapper.Map<CreateTestCaseFromProjectImport>(testCase);
            createTestCaseCommand.ProjectId = migrationJob.ProjectId;
            createTestCaseCommand.CorrelationId = Guid.NewGuid();
            var testCaseCreated =
                await testCaseService.CreateFromProjectImportAsync(createTestCaseCommand);
            // Stores the old-to-new id pair in the job's cache once the service has returned the
            // created test case.
            SetNewObjectIdInCache(migrationJob, testCase.Id, testCaseCreated.Id);
            return testCaseCreated.Id;
        }, _logger, ShouldRetry);
    }

    private async Task<(Guid?, string)> TryCreateTestCaseWithAutomationAsync(
        ProjectMigrationJobDto migrationJob,
        TestCaseDto testCase,
        ITestCaseService testCaseService)
    {
        var operationDetails = string.Empty;
        var newObjectIdentifier = await TryCreateTestCaseAsync(migrationJob, testCase, testCaseService);
        // Null means the first attempt hit the duplicate automation id error; any other failure
        // has already been thrown.
        if (newObjectIdentifier == null)
        {
            // The original automation values are kept before clearing so they can be saved as
            // custom fields afterwards.
            var automationId = testCase.AutomationId;
            var automationProjectName = testCase.AutomationProjectName;
            var automationTestCaseName = testCase.AutomationTestCaseName;
            testCase.AutomationId = null;
            testCase.AutomationProjectName = null;
            testCase.AutomationTestCaseName = null;
            var message1 = "Automation was cleared from this test case during import.";
            // Calls CreateTestCaseAsync directly, so a failure on this second attempt propagates
            // and the test case is logged as Failed.
            newObjectIdentifier = await CreateTestCaseAsync(migrationJob, testCase, testCaseService);
            // The cast holds because CreateTestCaseAsync returns a Guid or throws.
            var message2 = await AddLabelToTestCaseAsync(migrationJob, (Guid)newObjectIdentifier);
            var message3 = await AddCustomFieldValuesToTestCaseAsync((Guid)newObjectIdentifier, automationId,
                automationProjectName, automationTestCaseName);
            // Details hold the clearing notice, the label result and the three custom field
            // results, separated by newlines.
            operationDetails = $"{message1}{Environment.NewLine}{message2}{Environment.NewLine}{message3}";
        }

        return (newObjectIdentifier, operationDetails);
    }

    private async Task<Guid?> TryCreateTestCaseAsync(ProjectMigrationJobDto migrationJob, TestCaseDto testCase,
        ITestCaseService testCaseService)
    {
        Guid? newObjectIdentifier = null;
        try
        {
            newObjectIdentifier =
                await CreateTestCaseAsync(migrationJob, testCase, testCaseService);
        }
        catch (Exception exception)
        {
            _logger.LogWarning("Error in importing testcase with automation information: {TestCaseJson}. {ExceptionDetails}",
                testCase.ToString(), exception.GetDetails());
            // The comparison is with the exception Message, and only that one error is swallowed,
            // leaving the result null; every other exception is rethrown.
            if (exception?.Message != ErrorCodes.Validation_TestManagement_TestCase_DuplicateAutomationId)
            {
                throw;
            }
        }

        return newObjectIdentifier;
    }

    private Task<string> AddLabelToTestCaseAsync(ProjectMigrationJobDto migrationJob, Guid testCaseId)
    {
        var scope = _serviceScopeFactory.CreateScope();
        var objectLabelService =
            scope.ServiceProvider.GetRequiredService<IObjectLabelService>();
        // A failure to add the label is logged and returned as a message rather than thrown, so
        // the test case stays Completed.
        return Task.Run(async () =>
        {
            try
            {
                await objectLabelService.CreateAsync(new CreateObjectLabel
                {
                    Label = "automationcleared",
                    ObjectId = testCaseId,
                    ObjectType = ObjectType.TestCase,
                    ProjectId = migrationJob.ProjectId,
                    SystemLabel = false
                });
                return
                    "Label 'automationcleared' was added to the test case.";
            }
            catch (Exception exception)
            {
                _logger.LogError(exception,
                    "Error in adding object label '{labelName}' to the testcase '{TestCaseId}', automation information was cleared during import on this test case.",
                    "automationcleared", testCaseId);
                return
                    "Label 'automationcleared' was not added to the test case.";
            }
        });
    }

    private async Task<string> AddCustomFieldValuesToTestCaseAsync(Guid testCaseId, string automationId,
        string automationProjectName, string automationTestCaseName)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var customFieldValueService =
            scope.ServiceProvider.GetRequiredService<ICustomFieldValueService>();

        // The three field writes run concurrently against the same service instance taken from
        // this scope.
        var customFieldtasks = new[]
        {
            AddCustomFieldValuesToTestCaseInternalAsync(customFieldValueService, testCaseId,
                "AutomationId", automationId),
            AddCustomFieldValuesToTestCaseInternalAsync(customFieldValueService, testCaseId,
                "AutomationProjectName", automationProjectName),
            AddCustomFieldValuesToTestCaseInternalAsync(customFieldValueService, testCaseId,
                "AutomationTestCaseName", automationTestCaseName),
        };
        // Each task catches its own errors and returns text, so WhenAll does not fault on a failed
        // field write.
        await Task.WhenAll(customFieldtasks);
        var results = new List<string>();
        // The results follow the array order, AutomationId, AutomationProjectName then
        // AutomationTestCaseName, not completion order.
        customFieldtasks.ForEach(task => results.Add(((Task<string>)task).Result));
        return string.Join(Environment.NewLine, results);
    }

    private Task<string> AddCustomFieldValuesToTestCaseInternalAsync(ICustomFieldValueService customFieldValueService,
        Guid testCaseId, string fieldName, string fieldValue)
    {
        // A failed write is logged and turned into a "was not added" message, so the caller always
        // gets one line per field.
        return Task.Run(async () =>
        {
            try
            {
                await customFieldValueService.CreateAsync(new CreateCustomFieldValue
                {
                    Name = fieldName, Value = fieldValue, ObjectId = testCaseId, ObjectType = ObjectType.TestCase
                });
                return $"CustomField: '{fieldName}', Value: '{fieldValue}' was added to the test case.";
            }
            catch (Exception exception)
            {
                _logger.LogError(exception,
                    "Error in adding CustomField '{fieldName}' with value: '{fieldValue}' to the test case '{TestCaseId}', automation information was cleared during import on this test case.",
                    fieldName, fieldValue, testCaseId);
                return $"CustomField: '{fieldName}', Value: '{fieldValue}' was not added to the test case.";
            }
        });
    }

    /// <summary>
    /// Retry filter for CreateTestCaseAsync; an exception it rejects ends the retries and is passed
    /// on to the caller.
    /// </summary>
    private bool ShouldRetry(Exception ex) =>
        ex.IsAnyRetryableException();
}
