/*
 * Covers requirements and their links to test cases. It reads requirements by id, by object key or
 * in pages from several request models, and writes them through command objects. It also assigns
 * and unassigns test cases, generates test cases from a requirement, unlinks requirements singly
 * or in batches, and exports a filtered set as a file.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

/// <summary>
/// Also inherits the ICloneService contract, with CloneRequirement as its command type.
/// </summary>
public interface IRequirementService : ICloneService<CloneRequirement>
{
    Task<IEnumerable<RequirementDto>> GetAllAsync();
    Task<RequirementDto> GetByIdAsync(Guid requirementId);
    /// <summary>
    /// Looks up by object key alone; GetByObjKeyAndProjectIdAsync adds a project id to the same
    /// lookup.
    /// </summary>
    Task<RequirementDto> GetByObjKeyAsync(string objkey);
    Task<RequirementDto> GetByObjKeyAndProjectIdAsync(string objKey, Guid projectId);
    Task<IEnumerable<Guid>> GetAssignedTestCaseIdsAsync(Guid requirementId);
    Task<bool> CheckIfExistsAsync(Guid requirementId);
    Task<RequirementDto> CreateAsync(CreateRequirement createRequirement);
    Task<RequirementDto> UpdateAsync(UpdateRequirement updateRequirement);
    /// <summary>
    /// Takes its own TrackModification command rather than a requirement-specific one.
    /// </summary>
    Task TrackModificationAsync(TrackModification trackModification);
    /// <summary>
    /// Unlike UpdateAsync, this returns no DTO, so callers that need the changed requirement must
    /// read it again.
    /// </summary>
    Task PatchAsync(PatchRequirement patchRequirement);
    Task DeleteAsync(DeleteRequirement deleteRequirement);
    /// <summary>
    /// Unlike DeleteAsync, this returns a BulkDeleteResponseDto, so the batch call yields a result
    /// object.
    /// </summary>
    Task<BulkDeleteResponseDto> BulkDeleteAsync(BulkDeleteRequestDto bulkReqPayload);

    Task AssignTestCaseAsync(AssignTestCasesToRequirement assignTestCases);
    Task UnassignTestCaseAsync(UnAssignTestCasesFromRequirement unAssignTestCasesFromRequirement);
    Task GenerateTestCasesAsync(Guid requirementId);
    Task<PagingModel<RequirementDto>> GetAsync(RequirementsRequestModel requirementsRequestModel);
    Task UnlinkAsync(UnlinkRequirement unlinkRequirement);
    /// <summary>
    /// Batch form of UnlinkAsync that takes bare requirement ids instead of an UnlinkRequirement
    /// command.
    /// </summary>
    Task UnlinkBatchAsync(IEnumerable<Guid> requirementIdsToUnlink);
    /// <summary>
    /// Label criteria and paging and sorting arrive as two separate models.
    /// </summary>
    Task<PagingModel<RequirementDto>> GetByLabelAsync(SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel,
        PagingSortingRequestModel pagingSortingRequestModel);
    /// <summary>
    /// Uses the same filter model as GetFilteredRequirementsAsync but returns a file. The
    /// frontEndUrl and projectKey strings come from the caller.
    /// </summary>
    Task<CustomFileDto> GetExportableFileAsync(RequirementsFilterRequestModel requirementsFilterRequestModel, string frontEndUrl, string projectKey);
    Task<PagingModel<RequirementByTestExecutionDto>> GetByTestExecutionAsync(RequirementsByTestExecutionRequestModel request);

    /// <summary>
    /// Second route to requirements of a test execution. The execution id comes separately and
    /// paging uses a generic paging, sorting and search model, instead of the single request model
    /// that GetByTestExecutionAsync takes.
    /// </summary>
    Task<PagingModel<RequirementByTestExecutionDto>> GetByTestExecutionIdAsync(Guid testExecutionId,
        PagingSortingSearchRequestModel pagingSortingSearchRequestModel);
    Task<PagingModel<RequirementDto>> GetFilteredRequirementsAsync(RequirementsFilterRequestModel requirementsFilterRequestModel);
    Task<PagingModel<RequirementTestCaseAssignmentDto>> GetAllRequirementTestCaseAssignmentsAsync(RequirementTestCaseAssignmentsRequestModel request);
}
