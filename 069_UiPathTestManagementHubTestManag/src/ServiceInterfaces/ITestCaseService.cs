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
/// Test case contract; cloning comes from the clone service with CloneTestCase, and read-only
/// queries come from the test case query service.
/// </summary>
public interface ITestCaseService : ICloneService<CloneTestCase>, ITestCaseQueryService
{
    /// <summary>
    ///     Check for test case existence based on id
    /// </summary>
    /// <param name="testCaseId">TestCase identifier</param>
    /// <exception cref="NotFoundException"></exception>
    Task<bool> CheckIfExistsAsync(Guid testCaseId);

    /// <summary>
    ///     Retrieves all TestCase records
    /// </summary>
    /// <returns>Already adapted retrieved test cases</returns>
    Task<IEnumerable<TestCaseDto>> GetAllAsync();

    /// <summary>
    ///     Retrieves a TestCase record by Id
    /// </summary>
    /// <param name="testCaseId">TestCase entity identifier</param>
    Task<TestCaseDto> GetByIdAsync(Guid testCaseId);

    /// <summary>
    ///     Retrieves a TestCase record by ticket ID
    /// </summary>
    /// <param name="objKey">TestCase entity identifier</param>
    Task<TestCaseDto> GetByObjKeyAsync(string objKey);

    /// <summary>
    /// Same lookup as by key, but limited to one project, so the same key in another project does
    /// not match.
    /// </summary>
    Task<TestCaseDto> GetByObjKeyAndProjectIdAsync(string objKey, Guid projectId);

    /// <summary>
    ///     Creates a new TestCase record
    /// </summary>
    /// <param name="createTestCase">TestCase entity to be created</param>
    /// <returns>Created test case</returns>
    Task<TestCaseDto> CreateAsync(CreateTestCase createTestCase);

    /// <summary>
    ///     Creates a new TestCase record from project import
    /// </summary>
    /// <param name="createTestCase">TestCase entity to be created</param>
    /// <returns>Created test case</returns>
    Task<TestCaseDto> CreateFromProjectImportAsync(CreateTestCaseFromProjectImport createTestCase);

    /// <summary>
    ///     Delete TestCase record by id
    /// </summary>
    Task DeleteAsync(DeleteTestCase deleteTestCase);

    /// <summary>
    ///     Retrieves a batch of test cases, by id
    /// </summary>
    /// <param name="testCaseIds">The batch</param>
    /// <returns>Already adapted retrieved test cases</returns>
    Task<IEnumerable<TestCaseDto>> GetBatchAsync(List<Guid> testCaseIds);

    /// <summary>
    ///     Returns test cases with given label
    /// </summary>
    /// <param name="searchObjectByLabelsRequestModel">The all required parameters for searching for objects given by labels</param>
    Task<PagingModel<TestCaseDto>> GetByLabelAsync(SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel,
        PagingSortingRequestModel pagingSortingRequestModel);

    /// <summary>
    ///     Retrieves test cases filtered by project id and paged
    /// </summary>
    [Obsolete("Deprecated. Should use the new sorting function.")]
    Task<PagingModel<T>> GetByProjectIdPagedAndSortedWithSearchAsync<T>(
        Guid projectId,
        PagingAndSortingRequestModel requestModel,
        string searchToken,
        bool showCasesWithAutomationdId)
        where T : TestCaseDto;

    /// <summary>
    ///     Retrieve the Ids of assigned connector requirements
    /// </summary>
    /// <param name="testCaseId">TestCase entity identifier</param>
    /// <returns>Connector requirements ids</returns>
    Task<IEnumerable<Guid>> GetAssignedConnectorRequirementIdsAsync(Guid testCaseId);

    /// <summary>
    ///     Retrieve a list of test cases
    /// </summary>
    Task<PagingModel<TestCaseDto>> GetAsync(TestCasesRequestModel requestModel);

    /// <summary>
    ///     Get Exportable File Format
    /// </summary>
    Task<CustomFileDto> GetExportableFileAsync(TestCasesFilterRequestModel testCasesFilterRequestModel,
        string frontEndUrl, string projectKey);

    /// <summary>
    ///     Unlinks a test case from current project
    /// </summary>
    Task UnlinkAsync(UnlinkTestCase unlinkTestCase);

    /// <summary>
    ///     Unlinks multiple test cases from current project
    /// </summary>
    Task UnlinkBatchAsync(IEnumerable<Guid> testCaseIdsToUnlink);

    /// <summary>
    ///     Updates the values of the passed entity and returns the updated values
    /// </summary>
    /// <param name="updateTestCase">TestCase entity to be updated</param>
    Task<TestCaseDto> UpdateAsync(UpdateTestCase updateTestCase);

    /// <summary>
    /// Changes only the automation names of a test case and returns the test case as it stands
    /// afterwards.
    /// </summary>
    Task<TestCaseDto> UpdateTestCaseAutomationNamesAsync(UpdateTestCaseAutomationNames updateTestCaseAutomationNames);

    /// <summary>
    /// Changes the automation link of a test case and returns the updated test case.
    /// </summary>
    Task<TestCaseDto> UpdateTestCaseAutomationAsync(UpdateTestCaseAutomation updateTestCaseAutomation);

    /// <summary>
    /// Records that a test case was modified, separate from the update calls themselves.
    /// </summary>
    Task TrackModificationAsync(TrackModification trackModification);

    /// <summary>
    /// Applies a patch to a test case; allowExternalEntity is true by default, so a caller that
    /// passes nothing accepts external entities.
    /// </summary>
    Task PatchAsync(Patch<TestCaseDto> patchCommand, bool allowExternalEntity = true);

    /// <summary>
    ///     Retrieve the Ids of assigned requirements
    /// </summary>
    /// <param name="testCaseId">TestCase entity identifier</param>
    /// <returns>Requirements ids</returns>
    Task<IEnumerable<Guid>> GetAssignedRequirementIdsAsync(Guid testCaseId);

    /// <summary>
    /// Deletes many test cases in one call; the response reports the result of the whole request.
    /// </summary>
    Task<BulkDeleteResponseDto> BulkDeleteAsync(BulkDeleteRequestDto bulkReqPayload);

    /// <summary>
    /// Returns studio project names as a page of plain strings, not of test cases.
    /// </summary>
    Task<PagingModel<string>> GetStudioProjectNamesAsync(StudioProjectsFilterRequestModel studioProjectsFilterRequestModel);

    Task<PagingModel<TestCaseDto>> GetFilteredTestCasesAsync(TestCasesFilterRequestModel testCasesFilterRequestModel);

    /// <summary>
    /// Returns the test cases a test set gathers dynamically rather than by direct assignment.
    /// </summary>
    Task<IEnumerable<TestCaseDto>> GetDynamicTestCasesForTestSet(Guid testSetId);

    Task<IEnumerable<TestSetDto>> GetTestSetsByTestCaseIdAsync(Guid testCaseId);

    Task<IEnumerable<RequirementDto>> GetRequirementsByTestCaseIdAsync(Guid testCaseId);

    /// <summary>
    /// Returns ids of test sets found through the labels on test cases, not full test set records.
    /// </summary>
    Task<IEnumerable<Guid>> GetTestSetsByTestCaseLabels(SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel);

    /// <summary>
    /// Permanent removal, as opposed to DeleteAsync, which takes a command object.
    /// </summary>
    Task HardDeleteTestCaseAsync(Guid testCaseId);
}
