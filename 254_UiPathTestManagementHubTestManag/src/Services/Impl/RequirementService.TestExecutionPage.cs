/*
 * Returns one page of requirements linked to test cases that ran in a given test execution. The
 * execution's test case logs supply the test case ids, and those ids select the requirements.
 * Optional label, updater and search filters narrow the requirements query before it is turned
 * into DTOs. The DTO list is then sorted and paged.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class RequirementService : BaseEntityWithIdService<TestManagementDbContext, RequirementEntity, RequirementDto>,
     IRequirementService, ICloneService<CloneRequirement>
    {
        public async Task<PagingModel<RequirementByTestExecutionDto>> GetRequirementsByTestExecutionPage(
            RequirementsByTestExecutionRequestModel request)
        {
            // Runs before any filtering so that the later Sort call gets the transformed order
            // key.
            request?.TransformOrderByKey(SortingConstants.ObjKey, SortingConstants.Created);

            var testCaseLogs = await _testCaseLogService.GetAllByExecutionIdAsync(request.TestExecutionId);
            // The set holds each test case id once, even when several logs share it.
            var testCaseIds = testCaseLogs.Select(l => l.TestCaseId).ToHashSet();

            // A requirement is kept only if at least one of its assignments points to a test case
            // in this execution; requirements without assignments drop out.
            var queryable = GetQueryable()
                .Where(req => req.RequirementTestCaseAssignments.Any(assignment => testCaseIds.Contains(assignment.TestCaseId)));

            if (request.Labels?.Any() == true)
            {
                var labelsMap = request.Labels.Select(label => label.ToLower()).ToHashSet(StringComparer.InvariantCultureIgnoreCase);
                // A requirement matches if any one of its labels is among the requested ones.
                queryable = queryable.Where(req => req.ObjectLabels.Any(objLabel => labelsMap.Contains(objLabel.Name)));
            }

            if (request.UpdatedBy.HasValue)
            {
                queryable = queryable.Where(req => req.UpdatedBy == request.UpdatedBy.Value);
            }

            if (!string.IsNullOrWhiteSpace(request.Search))
            {
                // Prefix match on name, key or any label name; for example "REQ" matches key
                // "REQ-12" but not "MY-REQ".
                queryable = queryable.Where(req => req.Name.StartsWith(request.Search)
                                                                            || req.ObjKey.StartsWith(request.Search)
                                                                            || req.ObjectLabels.Any(label => label.Name.StartsWith(request.Search)));
            }

            // The filters so far only compose the query; they are passed here unexecuted, together
            // with the logs and ids already fetched.
            var dtoResult = await GetRequirementsByTestExecutionDtoResult(
                request.TestExecutionId,
                queryable,
                testCaseIds,
                testCaseLogs);

            var dtoResultQueryable = dtoResult.AsQueryable();

            if (!string.IsNullOrWhiteSpace(request.OrderBy))
            {
                // Sorting runs on the built DTOs, after all filters, so OrderBy names DTO members.
                dtoResultQueryable = dtoResultQueryable.Sort(request.OrderBy);
            }

            // Paging comes last, so Skip and Top slice the filtered, sorted list.
            var result = PagingModel<RequirementByTestExecutionDto>.PagingSkipTake(_mapper, dtoResultQueryable, request.Top, request.Skip, CancellationToken);

            return result;
        }
    }
}
