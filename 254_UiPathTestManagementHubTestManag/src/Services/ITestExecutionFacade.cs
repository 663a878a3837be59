/*
 * Declares the test execution lifecycle. An execution is created directly or from an import, and
 * can be updated from an import. Executions and their test cases are started and finished, and
 * whole executions or single test cases can be re-executed. It also runs pending executions,
 * updates execution order enforcement and deletes executions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ITestExecutionFacade
{
    Task<TestExecutionDto> CreateTestExecutionAsync(CreateTestExecution createTestExecution);
    Task<TestExecutionDto> CreateTestExecutionFromImportAsync(CreateTestExecutionFromImport createTestExecutionFromImport);
    Task<TestExecutionDto> UpdateTestExecutionFromImportAsync(UpdateTestExecutionFromImport updateTestExecutionFromImport);
    Task StartTestExecutionAsync(StartTestExecution startTestExecution);
    Task FinishTestExecutionAsync(FinishTestExecution finishTestExecution);
    Task FinishTestReExecutionAsync(FinishTestReExecution finishTestReExecution);
    /// <summary>
    /// Starting a test case execution yields a TestCaseLogDto, which FinishTestCaseExecutionAsync
    /// also returns.
    /// </summary>
    Task<TestCaseLogDto> StartTestCaseExecutionAsync(StartTestCaseExecution startTestCaseExecution);
    Task<TestCaseLogDto> FinishTestCaseExecutionAsync(FinishTestCaseExecution finishTestCaseExecution);
    Task DeleteTestExecutionAsync(DeleteTestExecution deleteTestExecution);
    Task<TestExecutionDto> TestReExecuteAsync(StartTestReExecution command);
    /// <summary>
    /// Test case re-execution returns a sequence of logs, while TestReExecuteAsync returns one
    /// TestExecutionDto.
    /// </summary>
    Task<IEnumerable<TestCaseLogDto>> TestCaseReExecuteAsync(StartTestCaseReExecution command);
    Task ExecutePendingExecutionAsync(ExecutePendingExecution command);
    Task UpdateEnforceExecutionOrderAsync(UpdateEnforceExecutionOrder updateEnforceExecutionOrder);
}
