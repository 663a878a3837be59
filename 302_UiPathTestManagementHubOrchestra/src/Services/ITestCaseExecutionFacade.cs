/*
 * Contract for creating and updating test case execution records from Orchestrator data. Each call
 * is scoped by test case and test execution, plus test set execution and project where creation
 * can happen.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services;

public interface ITestCaseExecutionFacade
{
    Task<bool> CreateOrUpdateTestCaseExecutionAsync(OrchestratorTestCaseExecutionDto orchestratorTestCaseExecution, Guid testCaseId, Guid testExecutionId,
            Guid testSetExecutionId, Guid projectId);
    /// <summary>
    /// By its name, returns the existing record rather than creating a second one for the same
    /// execution.
    /// </summary>
    Task<TestCaseExecutionDto> CreateTestCaseExecutionIfNotExistsAsync(CreateTestCaseExecution createTestCaseExecution,
      Guid testCaseId, Guid testExecutionId, Guid testSetExecutionId, Guid projectId);
    /// <summary>
    /// The Orchestrator execution read from the API is optional and defaults to null. The bool
    /// result reports whether the status update took effect.
    /// </summary>
    Task<bool> UpdateTestCaseExecutionStatusAsync(UpdateTestCaseExecutionStatus updateTestCaseExecutionStatus, Guid testCaseId,
      Guid testExecutionId, OrchestratorTestCaseExecutionDto orchestratorTestCaseExecutionFromApi = null);
}
