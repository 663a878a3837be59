/*
 * Declares the write and query operations for test case logs, extending ITestCaseLogQueryService.
 * A log can be created directly or from an import, read per execution or per test case with
 * paging, moved through start and finish steps, and linked to or unlinked from defects.
 */
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ITestCaseLogService:ITestCaseLogQueryService
{
    Task<TestCaseLogDto> CreateAsync(CreateTestCaseLog createTestCaseLog);
    Task<TestCaseLogDto> CreateFromImportAsync(CreateTestCaseLogFromImport createTestCaseLogFromImport);
    Task<TestCaseLogDto> CreateOrUpdateFromImportAsync(CreateTestCaseLogFromImport createTestCaseLogFromImport);
    Task<TestCaseLogDto> UpdateFromImportAsync(UpdateTestCaseLogFromImport updateTestCaseLogFromImport);
    /// <summary>
    /// Execution queries take a dedicated request model, while queries per test case use the
    /// generic paging, sorting and search model.
    /// </summary>
    Task<Common.Paging.PagingModel<TestCaseLogWithTestCaseDto>> GetByExecutionIdAsync(Guid testExecutionId, TestCaseLogsRequestModel testCaseLogsRequestModel);
    Task<Common.Paging.PagingModel<TestCaseLogWithTestExecutionDto>> GetByTestCaseIdAsync(Guid testCaseId, PagingSortingSearchRequestModel req);
    Task<IEnumerable<TestCaseLogDto>> GetLatestByTestCaseIdsAsync(List<Guid> testCaseIds);
    Task StartAsync(StartTestCaseExecution startTestCaseExecution);
    Task FinishAsync(FinishTestCaseExecution finishTestCaseExecution);
    /// <summary>
    /// The log is identified by test case, execution and variation id together, and defectId is
    /// nullable.
    /// </summary>
    Task SetDefectIdAsync(Guid testCaseId, Guid testExecutionId, string variationId, Guid? defectId);
    Task UnlinkFromDefectAsync(UnlinkTestCaseLogFromDefect unlinkTestCaseLogFromDefect);
    Task UnlinkFromDeletedDefectAsync(UnlinkTestCaseLogFromDeletedDefect unlinkTestCaseLogFromDeletedDefect);
}
