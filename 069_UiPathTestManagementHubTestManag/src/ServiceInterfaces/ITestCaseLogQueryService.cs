/*
 * Holds the read-only test case log queries. A log can be fetched by id or by the triple of test
 * case, execution and variation. Sets of logs are fetched per execution, either whole or narrowed
 * to given test cases or automations. GetORSyncStatusForTestCaseLogAsync gives a boolean for one
 * log addressed by that triple.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface ITestCaseLogQueryService
{
    Task<TestCaseLogDto> GetByIdAsync(Guid id, bool throwNotFound = true);
    Task<bool> GetORSyncStatusForTestCaseLogAsync(Guid testCaseId, Guid testExecutionId, string variationId);
    Task<IEnumerable<TestCaseLogDto>> GetAllByExecutionIdAsync(Guid testExecutionId);
    Task<IEnumerable<TestCaseLogDto>> GetAllByExecutionIdForTestCasesAsync(Guid testExecutionId, IEnumerable<Guid> testCaseIds);
    /// <summary>
    /// This overload also takes logs whose test case and variation pairs are to be left out of the
    /// result.
    /// </summary>
    Task<IEnumerable<TestCaseLogDto>> GetAllByExecutionIdForTestCasesAsync(Guid testExecutionId, IEnumerable<Guid> testCaseIds, IEnumerable<TestCaseLogDto> testCaseIdVariationIdCombosToExclude);
    Task<IEnumerable<TestCaseLogDto>> GetAllByExecutionIdForAutomationsAsync(Guid testExecutionId,IEnumerable<Guid> automationIds);
    Task<TestCaseLogDto> GetTestCaseLogByAllIds(Guid testCaseId, Guid testExecutionId, string variationId, bool throwNotFound = true);
}
