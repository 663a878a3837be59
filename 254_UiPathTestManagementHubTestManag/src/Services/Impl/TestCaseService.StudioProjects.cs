/*
 * Reads data tied to test cases from the database for the caller: the requirements linked to one
 * test case, a paged list of distinct automation project names, and the automated test cases in a
 * project chosen from a list of ids. Each query starts from GetQueryable, runs with the service's
 * CancellationToken and is turned into DTOs through _mapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Services.Impl;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>,
    ITestCaseService, ICloneService<CloneTestCase>, ITestCaseQueryService
{
    /// <summary>
    /// The join goes through the assignment rows, so a requirement is returned once for each
    /// assignment row it has with this test case. Results are ordered oldest Created first.
    /// </summary>
    public async Task<IEnumerable<RequirementDto>> GetRequirementsAsync(Guid testCaseId)
    {
        var testRequirements = await GetQueryable<RequirementEntity>()
            .Join(GetQueryable<RequirementTestCaseAssignmentEntity>(),
                requirement => requirement.Id,
                requirementTestCaseAssignment => requirementTestCaseAssignment.RequirementId,
                (requirement, requirementTestCaseAssignment) =>
                    new { requirement, requirementTestCaseAssignment })
            .Where(prt => prt.requirementTestCaseAssignment.TestCaseId == testCaseId)
            .OrderBy(arg => arg.requirement.Created)
            .Select(prtc => prtc.requirement)
            .ToListAsync(CancellationToken);

        return _mapper.Map<IEnumerable<RequirementDto>>(testRequirements);
    }

    public async Task<PagingModel<string>> GetStudioProjectsAsync(StudioProjectsFilterRequestModel studioProjectsFilterRequestModel)
    {
        var queryable = GetQueryable();
        // A null ProjectId leaves the query open to test cases from every project.
        if (studioProjectsFilterRequestModel.ProjectId != null)
            queryable = queryable.Where(tc => tc.ProjectId == studioProjectsFilterRequestModel.ProjectId.Value);

        // Null and whitespace-only names are dropped before Distinct, so a blank name never shows
        // up as a project.
        var queryableDistinct = queryable
            .Where(tc => !string.IsNullOrWhiteSpace(tc.AutomationProjectName))
            .Select(tc => tc.AutomationProjectName)
            .Distinct();

        // The search is a prefix match on the distinct names, so "Log" matches "Login" but not
        // "MyLogin".
        if (!string.IsNullOrWhiteSpace(studioProjectsFilterRequestModel.Search))
        {
            queryableDistinct = queryableDistinct.Where(name =>
                name.StartsWith(studioProjectsFilterRequestModel.Search));
        }

        // Top and Skip are handed to the paging helper as given.
        return await PagingModel<string>.PagingSkipTakeAsync(_mapper, queryableDistinct,
            studioProjectsFilterRequestModel.Top, studioProjectsFilterRequestModel.Skip, CancellationToken);
    }

    private async Task<IEnumerable<TestCaseDto>> GetRelatedTestCases(Guid projectId, IList<Guid> testCaseIds)
    {
        // An empty id list returns at once without querying the database.
        if (testCaseIds.Count == 0)
            return Enumerable.Empty<TestCaseDto>();

        // Ids from another project or with no AutomationId are left out, so the result can be
        // shorter than testCaseIds.
        var query = GetQueryable()
            .Where(testCase => testCase.ProjectId == projectId &&
                               testCase.AutomationId != null &&
                               testCaseIds.Contains(testCase.Id));

        var result = await _mapper.ProjectTo<TestCaseDto>(query)
            .ToListAsync(CancellationToken);

        return result;
    }
}
