/*
 * Starts a run of a test set. It loads the test set and its assigned and runnable test cases, then
 * creates a test execution record inside a transactional unit of work. For automated runs it sends
 * a bus command to either the external or the internal runner. Internal automated runs hand only
 * the largest automation project's tests to the runner, by automation id, and keep the remaining
 * tests as ordinary execution test cases. If sending or completing fails, the created execution is
 * deleted and the exception rethrown. Non-automated runs only create the record.
 */
using System.Collections;
using System.Collections.Immutable;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Orchestrator.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestSetService : BaseEntityWithIdService<TestManagementDbContext, TestSetEntity, TestSetDto>, ITestSetService, ICloneService<CloneTestSet>
{
    public async Task<TestExecutionDto> StartExecuteAsync(ExecuteTestSet executeTestSet)
    {
        var testSetEntity = await GetTestSetInfo(executeTestSet.Id);
        var isExternal = testSetEntity.ExternalTestSetId.HasValue;
        var isAutomated = executeTestSet.ExecutionType == ExecutionType.Automated;
        var isAutomatedInternal = !isExternal && isAutomated;
        var isAutomatedExternal = isExternal && isAutomated;
        // A blank or whitespace version adds nothing. Otherwise it is trimmed and prefixed with a
        // space, so name "Login" and version " 2.1 " give "Automated - Login 2.1 - " followed by
        // the UTC stamp in yyyyMMdd.HHmm form.
        var testSetVersion = !string.IsNullOrWhiteSpace(testSetEntity.Version) ? $" {testSetEntity.Version.Trim()}" : string.Empty;
        var executionName = (isAutomated ? "Automated - " : string.Empty) + $"{testSetEntity.Name}{testSetVersion} - {DateTime.UtcNow:yyyyMMdd.HHmm}";
        var executionDescription = isExternal ? $"{executeTestSet.ExecutionType} execution of external testset {testSetEntity.Name}" : $"{executeTestSet.ExecutionType} execution of test set {testSetEntity.Name}";
        // isInternal is true only for test sets without an external id. The runnable subset is
        // what is executed; the full list is used only for telemetry here.
        var (testCases, runnableTestCases) = await GetAllAssignedTestCasesAsync(testSetEntity.Id, isInternal:!isExternal);

        var executionProps = new Dictionary<string, string>
        {
            { "ExecutionType", executeTestSet.ExecutionType.ToString() },
        };

        // Telemetry is sent before the empty check, so requests that are then rejected are still
        // reported.
        SendTestExecutionTelemetryEvent(runnableTestCases, testCases, executionProps);

        // Check if there are any matching tests first
        if (!runnableTestCases.Any())
        {
            // Rejected before any unit of work or execution is created, so nothing needs to be
            // undone.
            throw new CustomInvalidOperationException(
                ApplicationErrorCode.WrongOperationExecutionRequest,
                ErrorCodes.InvalidOperation_TestSet_TestSet_NotTestCases,
                new KeyValuePair<string, object>("id", executeTestSet.Id));
        }

        // Deferred query. The Except below narrows it before it is enumerated, both in the create
        // command and in the external send.
        var testCaseIds = runnableTestCases.Select(entity => entity.Id);
        IEnumerable<Guid> uittestCases = null;
        var hasTestsFromMultipleAutomationProjects = false;

        // In the case of an automated test execution we keep in the execution
        // only the tests from the biggest automation project (project that has the most tests) to avoid
        // process count exceeded from robot
        if (isAutomated)
        {
            var runnableTestCasesByProject = GetRunnableTestCases(runnableTestCases, testSetEntity.Id);

            if (isAutomatedInternal)
            {
                // Ties on test count are broken by project name descending, so the pick is stable.
                // With A:3, B:3 and C:1, group B comes first.
                var testCasesByProject = runnableTestCasesByProject
                    .GroupBy(testCase => testCase.AutomationProjectName)
                    .OrderByDescending(testSet => testSet.Count())
                    .ThenByDescending(testSet => testSet.Key)
                    .Select(testSet => testSet.ToList())
                    .ToList();

                var biggestTestSet = testCasesByProject.First();
                hasTestsFromMultipleAutomationProjects = testCasesByProject.Count > 1;

                // The tests of the biggest project are sent by their automation ids
                // and are left out of the test case ids of the test execution
                var biggestTestSetIds = biggestTestSet.Select(testcase => testcase.Id);
                // These automation ids become the runner's TestCases list in the internal send.
                uittestCases = biggestTestSet.Select(testcase => testcase.AutomationId.Value);
                // Example: runnable ids {1,2,3,4} with biggest project {1,2,3} leave {4} as the
                // execution's own test cases.
                testCaseIds = testCaseIds.Except(biggestTestSetIds);
            }
        }

        using var uow = CreateTransactionUow();

        // The execution is created first so that its Id can be put on the bus commands and used
        // for the compensating delete.
        var entity = await _testExecutionFacade.CreateTestExecutionAsync(new CreateTestExecution
        {
            TestSetId = executeTestSet.Id,
            Name = executionName,
            Description = executionDescription,

            ProjectId = testSetEntity.ProjectId,

            // automated external executions start without test cases
            TestCaseIds = isAutomatedExternal ? Enumerable.Empty<Guid>() : testCaseIds,

            Source = testSetEntity.Source,
            SourceDetails = testSetEntity.SourceDetails,
            ExecutionType = executeTestSet.ExecutionType,
        }.UseCommandContext(_operationContextAccessor));

        try
        {
            if (isAutomatedExternal)
            {
                // The external runner gets the full runnable id list, because the biggest-project
                // split applies only to internal runs. The execution record itself was created
                // without test cases.
                await _simpleServiceBus.Send(new StartExecuteExternal
                {
                    Id = entity.Id,
                    ProjectId = testSetEntity.ProjectId,
                    TestSetId = testSetEntity.Id,
                    TestCaseIds = testCaseIds.ToList(),
                    Source = testSetEntity.Source,
                    ExternalTestSetId = testSetEntity.ExternalTestSetId.Value,
                }.UseCommandContext(_operationContextAccessor));
            }
            else if (isAutomatedInternal)
            {
                // Set on the returned DTO before sending, so the caller learns that tests from
                // other projects were kept out of the automated run.
                entity.HasTestsFromMultipleAutomationProjects = hasTestsFromMultipleAutomationProjects;
                //run the test set normally          
                await _simpleServiceBus.Send(
                    new CreateAndExecuteTestSet()
                    {
                        ExecutionId = entity.Id,
                        ProjectId = testSetEntity.ProjectId,
                        TestSetId = testSetEntity.Id,
                        TestCases = uittestCases.Select(x => new TestCaseExecutionInfoDto { UniqueId = x }),
                        Source = testSetEntity.Source,
                        TestSetName = testSetEntity.Name,
                        EnableCoverage = testSetEntity.EnableCoverage
                    }
                    .UseCommandContext(_operationContextAccessor));
            }

            // Completed only after the bus send succeeds, so a failed send never reaches
            // completion.
            await uow.CompleteAsync(CancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError($"Error in {executionDescription}. Error: {ex.Message}, StackTrace: {ex.StackTrace}, InnerException: {ex.InnerException?.Message}, StackTrace: {ex.InnerException?.StackTrace}");

            // Compensates by removing the execution created above, so a failed start leaves no
            // orphan record.
            await _testExecutionFacade.DeleteTestExecutionAsync(new DeleteTestExecution
            {
                Id = entity.Id
            }.UseCommandContext(_operationContextAccessor));

            // A bare throw keeps the original stack trace for the caller.
            throw;
        }

        return entity;
    }

}
