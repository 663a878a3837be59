/*
 * Contract for resolving test cases from automation ids and for updating the automation linked to
 * a test case.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services
{
    public interface ITestCaseFacade
    {
        /// <summary>
        /// throwNotFound defaults to true. Pass false to opt out of the not-found error.
        /// </summary>
        Task<TestCaseDto> GetByAutomationIdAsync(Guid automationId, bool throwNotFound = true);

        Task<IEnumerable<TestCaseDto>> GetByAutomationIdsAsync(Guid projectId, IList<Guid> automationIds);

        /// <summary>
        /// The result is nullable, since a test case may have no automation id.
        /// </summary>
        Task<Guid?> GetAutomationIdByIdAsync(Guid id);

        Task<IEnumerable<TestCaseDto>> GetTestCasesWithAutomationsAsync(Guid projectId, IList<Guid> testCaseIds);

        Task UpdateTestCaseAutomationAsync(OrchestratorTestCaseExecutionDto testCaseExecution);

        Task UpdateTestCaseAutomationAsync(Guid testCaseId, string automationTestCaseName, string automationProjectName);
    }
}
