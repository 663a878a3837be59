/*
 * Declares asynchronous operations that create, create-or-update, and update the status of test
 * set executions, taking command or DTO inputs and returning execution results.
 */
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services;

public interface ITestSetExecutionFacade
{
    Task<TestSetExecutionDto> CreateTestSetExecutionIfNotExistsAsync(CreateTestSetExecution createTestSetExecution);
    /// <summary>
    /// The folder is passed alongside the execution data, and reExecution defaults to false when
    /// callers omit it.
    /// </summary>
    Task<TestSetExecutionFacadeResult> CreateOrUpdateTestSetExecutionAsync(
        OrchestratorTestSetExecutionDto orchestratorTestSetExecution,
        FolderDto folder, bool reExecution = false);

    Task<(bool success, TestSetExecutionDto testSetExecution)> UpdateTestSetExecutionStatusAsync(
        UpdateTestSetExecutionStatus updateTestSetExecutionStatus);
}
