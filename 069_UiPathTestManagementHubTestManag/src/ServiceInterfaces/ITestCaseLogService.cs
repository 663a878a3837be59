/*
 * Adds the write side and richer reads to the inherited test case log queries. Logs are created
 * directly, from import, from project import or from Studio, and an execution is started and
 * finished. Logs can be linked to and unlinked from defects, listed in pages or exported,
 * bulk-deleted softly or fully, and reordered. Result overrides have their own create, update,
 * read and delete methods.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface ITestCaseLogService : ITestCaseLogQueryService
{
    Task<TestCaseLogDto> CreateAsync(CreateTestCaseLog createTestCaseLog);
    Task<TestCaseLogDto> CreateFromImportAsync(CreateTestCaseLogFromImport createTestCaseLogFromImport);
    Task<TestCaseLogDto> CreateFromProjectImportAsync(CreateTestCaseLogFromProjectImport createFromProjectImport);
    Task<TestCaseLogDto> CreateFromStudioAsync(CreateTestCaseLogFromStudio createTestCaseLogFromStudio);
    /// <summary>
    /// Takes the same command type as CreateFromImportAsync, so one import payload can feed either
    /// path.
    /// </summary>
    Task<TestCaseLogDto> CreateOrUpdateFromImportAsync(CreateTestCaseLogFromImport createTestCaseLogFromImport);
    Task<TestCaseLogDto> UpdateFromImportAsync(UpdateTestCaseLogFromImport updateTestCaseLogFromImport);
    Task<TestCaseLogDto> MarkSyncCompleteAsync(MarkTestCaseLogAsSyncCompleted markTestCaseLogAsSyncCompleted);
    Task<PagingModel<TestCaseLogWithTestCaseDto>> GetByExecutionIdAsync(Guid testExecutionId, TestCaseLogsRequestModel testCaseLogsRequestModel);
    Task<CustomFileDto> GetExportableFileByExecutionIdAsync(Guid testExecutionId,
        TestCaseLogsRequestModel testCaseLogsRequestModel, string frontEndUrl, string projectKey);
    Task<PagingModel<TestCaseLogWithTestExecutionDto>> GetByTestCaseIdAsync(Guid testCaseId, TestCaseLogsRequestModel req);
    /// <summary>
    /// skipLimitCheck defaults to false, so callers must pass true explicitly to set it.
    /// </summary>
    Task<IEnumerable<TestCaseLogDto>> GetLatestByTestCaseIdsAsync(List<Guid> testCaseIds, bool skipLimitCheck = false);

    Task<TestCaseLogDto> StartAsync(StartTestCaseExecution startTestCaseExecution);
    Task<TestCaseLogDto> FinishAsync(FinishTestCaseExecution finishTestCaseExecution);
    /// <summary>
    /// The defect id is nullable, and the log is addressed by the same test case, execution and
    /// variation triple as GetTestCaseLogByAllIds.
    /// </summary>
    Task SetDefectIdAsync(Guid testCaseId, Guid testExecutionId, string variationId, Guid? defectId);
    Task UnlinkFromDefectAsync(UnlinkTestCaseLogFromDefect unlinkTestCaseLogFromDefect);
    /// <summary>
    /// Kept apart from UnlinkFromDefectAsync, with its own command for a defect that has been
    /// deleted.
    /// </summary>
    Task UnlinkFromDeletedDefectAsync(UnlinkTestCaseLogFromDeletedDefect unlinkTestCaseLogFromDeletedDefect);
    Task<TestCaseLogDto> GetByDefectIdAsync(Guid defectId);
    /// <summary>
    /// The log addressed by test case, execution and variation; with throwNotFound false a missing
    /// log gives null.
    /// </summary>
    Task<TestCaseLogDto> GetTestCaseLogByAllIds(Guid testCaseId, Guid testExecutionId, string variationId, bool throwNotFound = true);
    /// <summary>
    /// Has the same signature as the member inherited from ITestCaseLogQueryService, as does
    /// GetTestCaseLogByAllIds above. Each redeclaration hides the inherited member, and a class's
    /// single public method with that signature implicitly implements both.
    /// </summary>
    Task<bool> GetORSyncStatusForTestCaseLogAsync(Guid testCaseId, Guid testExecutionId, string variationId);
    Task<Guid> GetProjectIdAsync(Guid testCaseLogId);
    Task<IEnumerable<TestCaseLogDto>> GetTestCaseLogsWithTestCase(Guid testExecutionId);
    /// <summary>
    /// This overload narrows the execution's logs to the given log ids.
    /// </summary>
    Task<IEnumerable<TestCaseLogDto>> GetTestCaseLogsWithTestCase(Guid testExecutionId, IEnumerable<Guid> testCaseLogIds);
    Task<IEnumerable<TestCaseLogDto>> GetAllByIdsAsync(IEnumerable<Guid> testCaseLogIds);
    /// <summary>
    /// triggerCleanUp defaults to true, and BulkDeleteAsync below takes no such flag.
    /// </summary>
    Task BulkSoftDeleteAsync(IEnumerable<Guid> testCaseLogIds,bool triggerCleanUp= true);
    Task BulkDeleteAsync(IEnumerable<Guid> testCaseLogIds);
    Task<IEnumerable<TestCaseLogByTestCaseLabelDto>> GetByTestCaseLabelsAsync(IEnumerable<string> labels);
    Task<PagingModel<TestCaseLogDto>> GetAllByProjectIdAsync(Guid projectId, PagingSortingRequestModel requestModel);
    /// <summary>
    /// The map pairs each log id with its position; ITestCaseLogFacade takes a plain ordered id
    /// list instead.
    /// </summary>
    Task UpdateExecutionOrderAsync(Guid testExecutionId, Dictionary<Guid, int> testCaseLogIdAndOrderMap);
    Task<IEnumerable<TestCaseLogForOrderingDto>> GetTestCaseLogsForReOrdering(Guid testExecutionId);
    Task<TestCaseLogResultOverrideDto> CreateOverrideResultForTestCaseLogAsync(
        CreateTestResultOverride createTestResultOverride);
    Task<TestCaseLogResultOverrideDto> UpdateOverrideResultForTestCaseLogAsync(UpdateTestResultOverride updateTestResultOverride);

    /// <summary>
    /// Needs both the log id and the override id, and returns nothing, unlike the create and update
    /// calls.
    /// </summary>
    Task DeleteOverrideResultAndUpdateTestCaseLogAsync(Guid testCaseLogId,
        Guid testCaseLogResultOverrideId);

    Task<TestCaseLogResultOverrideDto> GetOverrideResultByTestCaseLogIdAsync(Guid testCaseLogId);
}
