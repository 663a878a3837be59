/*
 * Contract for test case logs: read one by test case, test execution and variation ids, read many
 * by automation ids within a test execution, and soft-delete them in bulk.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services;
public interface ITestCaseLogFacade
{
    Task<TestCaseLogDto> GetTestCaseLogByAllIds(Guid testCaseId, Guid testExecutionId, string variationId);
    Task<IEnumerable<TestCaseLogDto>> GetTestCaseLogsByIds(Guid testExecutionId, IEnumerable<Guid> automationIds);
    Task BulkSoftDeleteAsync(IEnumerable<Guid> testCaseLogIds);
}
