/*
 * Declares test step operations, extending ITestStepSharedService. Steps are read by step id, by
 * test case id or as a paged filtered list, and each test case has a presence check. Steps can be
 * created in bulk, updated, patched, moved to a position, and deleted one at a time or for a whole
 * test case.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ITestStepService : ITestStepSharedService
{
    Task<TestStepDto> GetByIdAsync(Guid id);

    Task<IEnumerable<TestStepDto>> GetByTestCaseIdAsync(Guid testCaseId);

    /// <summary>
    /// Bulk creation takes the test case id separately from the step commands and returns a
    /// BulkAddTestStepResponseDto.
    /// </summary>
    Task<BulkAddTestStepResponseDto> CreateAllAsync(Guid testCaseId, IEnumerable<CreateTestStep> stepsToCreate);

    Task<bool> GetHasTestStepsByTestCaseAsync(Guid testCaseId);

    Task<TestStepDto> UpdateAsync(UpdateTestStep update);

    Task PatchAsync(Patch<TestStepDto> patch);

    Task DeleteAsync(DeleteTestStep delete);

    Task DeleteByTestCaseIdAsync(Guid testCaseId);

    /// <summary>
    /// Returns the moved step's DTO.
    /// </summary>
    Task<TestStepDto> MoveToPositionAsync(MoveTestStepToPosition moveToPosition);
    
    Task<PagingModel<TestStepDto>> GetFilteredAsync(TestStepsRequestModel requestModel);
}
