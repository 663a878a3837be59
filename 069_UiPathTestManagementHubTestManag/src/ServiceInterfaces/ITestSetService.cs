using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

/// <summary>
/// Test set contract; cloning comes from the clone service with CloneTestSet.
/// </summary>
public interface ITestSetService : ICloneService<CloneTestSet>
{
    /// <summary>
    ///     Retrieves all TestSet records
    /// </summary>
    /// <returns>Already adapted retrieved test sets</returns>
    Task<IEnumerable<TestSetDto>> GetAllAsync();

    /// <summary>
    ///     Retrieves a TestSet record by Id
    /// </summary>
    /// <param name="testSetId">TestSet entity identifier</param>
    /// <exception cref="NotFoundException"></exception>
    Task<TestSetDto> GetByIdAsync(Guid testSetId);

    /// <summary>
    ///     Retrieves a TestSet record by ObjKey
    /// </summary>
    /// <param name="objkey">TestSet entity identifier</param>
    Task<TestSetDto> GetByObjKeyAsync(string objkey);

    /// <summary>
    /// Same lookup as by key, but limited to one project, so the same key in another project does
    /// not match.
    /// </summary>
    Task<TestSetDto> GetByObjKeyAndProjectIdAsync(string objKey, Guid projectId);

    /// <summary>
    ///     Retrieve the Ids of assigned test cases
    /// </summary>
    /// <param name="testSetId">TestSet entity identifier</param>
    /// <returns>Test cases ids</returns>
    /// <exception cref="NullTestSetCasesException"></exception>
    Task<IEnumerable<Guid>> GetAssignedTestCaseIdsAsync(Guid testSetId);

    /// <summary>
    ///     Creates a new TestSet record
    /// </summary>
    /// <param name="createTestSet">TestSet entity to be created</param>
    /// <returns>Created test set</returns>
    Task<TestSetDto> CreateAsync(CreateTestSet createTestSet);

    /// <summary>
    ///     Updates the values of the passed entity and returns the updated values
    /// </summary>
    Task<TestSetDto> UpdateAsync(UpdateTestSet updateTestSet);

    /// <summary>
    /// Applies a patch to a test set; allowExternalEntity is true by default.
    /// </summary>
    Task PatchAsync(Patch<TestSetDto> patchTestSet, bool allowExternalEntity = true);

    /// <summary>
    ///     Delete TestSet record by id
    /// </summary>
    Task DeleteAsync(DeleteTestSet deleteTestSet);

    /// <summary>
    ///     Assigns a batch of test cases to the test set
    /// </summary>
    /// <param name="assignTestCasesToTestSet">TestSet id and the batch of test cases to be assigned</param>
    Task AssignTestCaseAsync(AssignTestCasesToTestSet assignTestCasesToTestSet);

    /// <summary>
    ///     Unassigns the passed test cases from the test set
    /// </summary>
    Task UnAssignTestCaseAsync(UnAssignTestCasesFromTestSet unAssignTestCasesFromTestSet);

    /// <summary>
    ///     Update the assignments on the passed test set
    /// </summary>
    Task UpdateAssignedTestCasesAsync(UpdateAssignedTestCasesOnTestSet cmdUpdate);

    /// <summary>
    /// Records that a test set was modified, separate from the update calls themselves.
    /// </summary>
    Task TrackModificationAsync(TrackModification trackModification);

    /// <summary>
    /// Executes a test set (starts its execution)
    /// </summary>
    /// <param name="executeTestSet">The test set id to execute with optional test plan name.</param>
    /// <returns>The execution dto</returns>
    Task<TestExecutionDto> StartExecuteAsync(ExecuteTestSet executeTestSet);

    /// <summary>
    ///     Retrieve a list of test sets
    /// </summary>
    Task<PagingModel<TestSetDto>> GetAsync(TestSetsRequestModel testSetsRequestModel);

    /// <summary>
    /// Deletes many test sets in one call; the response reports the result of the whole request.
    /// </summary>
    Task<BulkDeleteResponseDto> BulkDeleteAsync(BulkDeleteRequestDto bulkReqPayload);

    /// <summary>
    /// Label search for test sets, with the same request models as the test case label search.
    /// </summary>
    Task<PagingModel<TestSetDto>> GetByLabelAsync(SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel,
        PagingSortingRequestModel pagingSortingRequestModel);

    /// <summary>
    /// Returns a page of test sets that match the filter model.
    /// </summary>
    Task<PagingModel<TestSetDto>> GetFilteredTestSetsAsync(TestSetsFilterRequestModel testSetsFilterRequestModel);

    /// <summary>
    /// Returns test set to test case assignments page by page, so large sets are not loaded at
    /// once.
    /// </summary>
    Task<PagingModel<TestSetTestCaseAssignmentDto>> GetAllTestSetTestCaseAssignmentsAsync(TestSetTestCaseAssignmentsRequestModel request);

    /// <summary>
    /// Creates an execution in a pending state, unlike StartExecuteAsync, which starts it.
    /// </summary>
    Task<TestExecutionDto> CreatePendingExecutionAsync(CreateTestExecution command);

    /// <summary>
    /// Tells whether coverage is turned on for the test set with the given id.
    /// </summary>
    Task<bool> IsCoverageEnabledForTestSetAsync(Guid id);
}
