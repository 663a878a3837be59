using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

/// <summary>
/// Full test execution contract, built on the read-only query service.
/// </summary>
public interface ITestExecutionService : ITestExecutionQueryService
{
    /// <summary>
    /// Paged list without stats; use GetWithStatsAsync when the stats are needed.
    /// </summary>
    Task<PagingModel<TestExecutionDto>> GetAsync(TestExecutionsRequestModel requestModel);

    /// <summary>
    ///     Get Exportable File Format
    /// </summary>
    Task<CustomFileDto> GetExportableFileWithStatsAsync(TestExecutionsFilterRequestModel testExecutionsFilterRequestModel,
        string frontEndUrl, string projectKey);

    /// <summary>
    ///     Retrieves a TestExecution record by Id
    /// </summary>
    /// <param name="id">TestExecution entity identifier</param>
    Task<TestExecutionWithStatsDto> GetByIdWithStatsAsync(Guid id);

    /// <summary>
    ///     Retrieves paginated and filtered list of TestExecution records
    /// </summary>
    /// <param name="requestModel">Requested page data</param>
    /// <returns>Paged response</returns>
    Task<PagingModel<TestExecutionWithStatsDto>> GetWithStatsAsync(TestExecutionsRequestModel requestModel);

    /// <summary>
    ///     Creates a new TestExecution record
    /// </summary>
    /// <param name="createTestExecution">TestExecution entity to be created</param>
    /// <returns>Created TestExecution</returns>
    Task<TestExecutionDto> CreateAsync(CreateTestExecution createTestExecution);

    /// <summary>
    ///     Creates a new TestExecution record from a project import
    /// </summary>
    /// <param name="createTestExecution">TestExecution entity to be created</param>
    /// <returns>Created TestExecution</returns>
    Task<TestExecutionDto> CreateFromProjectImportAsync(CreateTestExecutionFromProjectImport createTestExecution);

    /// <summary>
    ///     This is similar with CreateAsync but with the referring scheduled source
    ///     Creates a new TestExecution record like scheduled job and robot executee
    /// </summary>
    /// <param name="createTestExecutionFromImport">TestExecution entity to be created</param>
    /// <returns>Created TestExecution</returns>
    Task<TestExecutionDto> CreateFromImportAsync(CreateTestExecutionFromImport createTestExecutionFromImport);

    /// <summary>
    ///     Creates a new TestExecution record from studio
    /// </summary>
    /// <param name="createTestExecutionFromStudio">TestExecution entity to be created</param>
    /// <returns>Created TestExecution</returns>
    Task<TestExecutionDto> CreateFromStudioAsync(CreateTestExecutionFromStudio createTestExecutionFromStudio);

    /// <summary>
    ///     This is similar with CreateAsync but with the referring scheduled source
    ///     Update TestExecution record from import
    /// </summary>
    /// <param name="updateTestExecutionFromImport">UpdateTestExecution entity to be updated</param>
    /// <returns>Updated test execution</returns>
    Task<TestExecutionDto> UpdateFromImportAsync(UpdateTestExecutionFromImport updateTestExecutionFromImport);

    /// <summary>
    ///     Starts an existing TestExecution record
    /// </summary>
    /// <param name="startTestExecution">StartTestExecution typed payload</param>
    /// <returns>Existing record, updated with the start data</returns>
    Task<TestExecutionDto> StartAsync(StartTestExecution startTestExecution);

    /// <summary>
    ///     Finishes an existing TestExecution record
    /// </summary>
    /// <param name="finishTestExecution">FinishTestExecution typed payload</param>
    /// <returns>Existing record, updated with the finish data</returns>
    Task<TestExecutionDto> FinishAsync(FinishTestExecution finishTestExecution);

    /// <summary>
    ///     Start a new execution based on an already finished one(re-execution of a testcase again)
    /// </summary>
    Task<TestExecutionDto> StartReExecutionAsync(StartTestReExecution startTestReExecution);

    /// <summary>
    ///     Updates the finish status of an existing re-execution
    /// </summary>
    Task<TestExecutionDto> FinishReExecutionAsync(FinishTestReExecution finishTestReExecution);

    /// <summary>
    ///     Sets the reporting date for a given TestExecution
    /// </summary>
    /// <param name="setReportingDate">Contains Id and reporting data which will be assigned to a TestExecution</param>
    Task SetReportingDateAsync(SetReportingDate setReportingDate);

    /// <summary>
    ///     Execution soft deletion
    /// </summary>
    Task DeleteAsync(DeleteTestExecution deleteTestExecution);

    /// <summary>
    /// Permanently deletes a test execution by id, bypassing soft delete
    /// </summary>
    /// <param name="id">Execution id</param>
    Task HardDeleteAsync(Guid id);

    /// <summary>
    /// Deletes many executions in one call; the response reports the result of the whole request.
    /// </summary>
    Task<BulkDeleteResponseDto> BulkDeleteAsync(BulkDeleteRequestDto bulkReqPayload);

    /// <summary>
    /// Overload by request type: this filter model returns executions with stats.
    /// </summary>
    Task<PagingModel<TestExecutionWithStatsDto>> GetFilteredTestExecutionsAsync(TestExecutionsFilterRequestModel testExecutionsFilterRequestModel);

    /// <summary>
    /// Overload by request type: the insights model returns executions without stats.
    /// </summary>
    Task<PagingModel<TestExecutionDto>> GetFilteredTestExecutionsAsync(TestExecutionsInsightsRequestModel requestModel);

    /// <summary>
    /// Changes only the execution type of an existing execution.
    /// </summary>
    Task UpdateExecutionTypeAsync(UpdateExecutionType updateExecutionType);

    /// <summary>
    /// Switches whether an existing execution must keep its order of execution.
    /// </summary>
    Task UpdateEnforceExecutionOrderAsync(UpdateEnforceExecutionOrder updateEnforceExecutionOrder);
}
