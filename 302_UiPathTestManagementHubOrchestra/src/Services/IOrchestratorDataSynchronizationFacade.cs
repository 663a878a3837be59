/*
 * Contract for triggering background sync of test set and test case execution details from
 * Orchestrator, and for checking whether such a task already exists for a correlation id.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services;

public interface IOrchestratorDataSynchronizationFacade
{
    /// <summary>
    /// The coverage status travels with the trigger. runId defaults to 1 when omitted.
    /// </summary>
    Task TriggerSyncTestSetExecutionDetailsAsync(TestSetExecutionDto testSetExecution, Guid tenantId, CoverageStatus coverageStatus, int runId = 1);
    Task TriggerSyncTestCaseExecutionDetailsAsync(TestCaseDto testCase, long testCaseExecutionId, Guid jobKey, TestSetExecutionDto testSetExecution, Guid testExecutionId, Guid tenantId);
    Task<bool> TaskExistsToFetchExecutionDetailsAsync(Guid correlationId);
}
