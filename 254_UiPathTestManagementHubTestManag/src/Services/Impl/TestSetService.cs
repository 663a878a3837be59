using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class TestSetService : BaseEntityWithIdService<TestManagementDbContext, TestSetEntity, TestSetDto>, ITestSetService, ICloneService<CloneTestSet>
    {
        public async Task<PagingModel<TestSetTestCaseAssignmentDto>> GetAssociatedTestCasesAsync(TestSetTestCaseAssignmentsRequestModel request)
        {
            var testSets = GetQueryable<TestSetEntity>().Where(testSet => testSet.ProjectId == request.ProjectId);

            // The join keeps only assignments whose test set belongs to the requested project. It
            // then projects to the assignment alone, so an assignment appears once per matching
            // test set row.
            var joined = testSets.Join(GetQueryable<TestSetTestCaseAssignmentEntity>(),
                    testSet => testSet.Id,
                    assignment => assignment.TestSetId,
                    (testSet, assignment) => assignment);

            // When OrderBy is blank, no ordering is applied and the page follows whatever order
            // the query yields.
            if (!request.OrderBy.IsNullOrWhiteSpace())
            {
                joined = joined.Sort(request.OrderBy);
            }

            var result = await PagingModel<TestSetTestCaseAssignmentDto>.PagingSkipTakeAsync(_mapper, joined,
                request.Top, request.Skip, CancellationToken);
            return result;
        }

        public async Task<IEnumerable<Guid>> GetAssociatedTestCaseIdsAsync(Guid testSetId)
        {
            // Returns the test cases ids that are assigned to the test set
            return await GetQueryable<TestSetTestCaseAssignmentEntity>()
                .Where(testSet => testSet.TestSetId == testSetId)
                .Select(testSet => testSet.TestCaseId).ToListAsync(CancellationToken);
        }

        public async Task<PagingModel<TestSetDto>> GetAsync(TestSetsRequestModel testSetsRequestModel)
        {
            _logger.LogDebug($"GetAsync {testSetsRequestModel}");

            // Must run before the Sort call below, so that the ObjKey and Created keys are applied
            // in their transformed form.
            testSetsRequestModel?.TransformOrderByKey(SortingConstants.ObjKey, SortingConstants.Created);

            var testSets = GetQueryable().Where(testSet => testSet.ProjectId == testSetsRequestModel.ProjectId);
            if (!string.IsNullOrWhiteSpace(testSetsRequestModel.Search))
            {
                // Whitespace-only input never reaches this point. Trimming removes the outer
                // spaces so that " abc " matches in the same way as "abc".
                testSetsRequestModel.Search = testSetsRequestModel.Search.Trim();
                // A test set matches when its key, its name or any one of its label names starts
                // with the trimmed search text. This is a prefix match, so a search for "abc"
                // finds "abcd" but not "xabc".
                testSets = testSets.Where(testSet => 
                    testSet.ObjKey.StartsWith(testSetsRequestModel.Search) || 
                    testSet.Name.StartsWith(testSetsRequestModel.Search) ||
                    testSet.ObjectLabels.Any(objectLabel => objectLabel.Name.StartsWith(testSetsRequestModel.Search)));
            }

            // The editor filter is optional and is applied only when UpdatedBy holds a value.
            if (testSetsRequestModel.UpdatedBy.HasValue)
            {
                testSets = testSets.Where(testSet => testSet.UpdatedBy == testSetsRequestModel.UpdatedBy.Value);
            }

            if (!string.IsNullOrWhiteSpace(testSetsRequestModel.OrderBy))
            {
                testSets = testSets.Sort(testSetsRequestModel.OrderBy);
            }

            // Skip and Top are applied after all filters and sorting, so they page over the
            // filtered, ordered set.
            return await PagingModel<TestSetDto>.PagingSkipTakeAsync(_mapper, testSets, testSetsRequestModel.Top,
                testSetsRequestModel.Skip, CancellationToken);
        }

        public async Task<TestSetDto> GetByIdAsync(Guid testSetId)
        {
            var testSet = await GetQueryable<TestSetEntity>()
                .FirstOrDefaultAsync(testSet => testSet.Id == testSetId, CancellationToken);

            return _mapper.Map<TestSetDto>(testSet);
        }
    }
}
