/*
 * Provides read-only lookups for test cases: paged and unpaged retrieval of test case DTOs, and
 * queries over requirement-to-test-case assignment rows. Every query starts from the base class's
 * GetQueryable, which the operation context can limit by project. Two methods switch that
 * filtering off for their own duration through a scoped setting. Results are mapped with
 * AutoMapper, and every query passes the service's CancellationToken.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Transactions;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.RequestModels;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Support;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Utils;
using UiPath.TestManagementHub.UserManagement.Abstractions.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.Models;
using UiPath.TestManagementHub.Attachment.Abstractions.Abstractions;
using UiPath.TestManagementHub.WebApiCommon.ApiExceptions;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.Search.Abstractions.Services;
using static Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions;
using UiPath.TestManagementHub.Common.Parameters;
using UiPath.TestManagementHub.TestManagement.Services.Services.Parameters;
using UiPath.TestManagementHub.TestManagement.Extensions;
using UiPath.TestManagementHub.TestManagement.Services.MappingProfiles;
using UiPath.TestManagementHub.TestManagement.Abstractions.SearchServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Extensions;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Exceptions;
using static UiPath.TestManagementHub.Common.Constants.Constants;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork(true)]
public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>,
    ITestCaseService, ICloneService<CloneTestCase>, ITestCaseQueryService
{
    public async Task<PagingModel<TestCaseDto>> GetAsync(TestCasesRequestModel requestModel)
    {
        _logger.LogDebug("{Method}() - {Request}", nameof(GetAsync), requestModel);

        // The filtered test case set is handed to PagingSkipTakeAsync, which applies
        // requestModel.Top and requestModel.Skip and maps the page to DTOs.
        var result = FetchTestCasesAndApplyFilters(requestModel);
        return await PagingModel<TestCaseDto>.PagingSkipTakeAsync(_mapper, result, requestModel.Top, requestModel.Skip, CancellationToken);
    }

    public async Task<IEnumerable<TestCaseDto>> GetForExternalApplicationsAsync()
    {
        // The using declaration keeps project filtering disabled only until this method returns,
        // so the query below is not limited to the current project.
        using var _ = _operationContextAccessor.SetScoped(op => op.WithProjectFilteringDisabled());

        return _mapper.Map<IEnumerable<TestCaseDto>>(await GetQueryable().ToListAsync(CancellationToken));
    }

    /// <summary>
    /// Adds assignment rows into the caller's dictionary rather than returning a new one. Keys are
    /// test case ids. Existing lists are appended to, so calling twice with the same ids adds the
    /// same rows again. For example, with ids [A], an empty map and rows r1 and r2 for A, the map
    /// ends as {A: [r1, r2]}.
    /// </summary>
    public async Task MapRequirementsOnTestCases(List<Guid> testCasesIds, Dictionary<Guid, List<RequirementTestCaseAssignmentEntity>> requirementTestAssignmentMap)
    {
        var requirementTestCaseAssignmentEntities = await GetQueryable<RequirementTestCaseAssignmentEntity>().Where(c => testCasesIds.Contains(c.TestCaseId)).ToListAsync(CancellationToken);
        // When no assignment matches, the list is empty and the caller's map is left unchanged.
        if (requirementTestCaseAssignmentEntities != null && requirementTestCaseAssignmentEntities.Count > 0)
        {
            foreach (var requirementTestCaseAssignment in requirementTestCaseAssignmentEntities)
            {
                if (requirementTestAssignmentMap.ContainsKey(requirementTestCaseAssignment.TestCaseId))
                {
                    var temp = requirementTestAssignmentMap[requirementTestCaseAssignment.TestCaseId];
                    temp.Add(requirementTestCaseAssignment);
                    requirementTestAssignmentMap[requirementTestCaseAssignment.TestCaseId] = temp;
                }
                else
                {
                    // This is the first assignment seen for the test case, so a new one-element
                    // list is created.
                    requirementTestAssignmentMap.Add(requirementTestCaseAssignment.TestCaseId, new() { requirementTestCaseAssignment });
                }
            }
        }
    }

    public async Task<IEnumerable<Guid>> GetConnectorLinkedRequirementIdsAsync(Guid testCaseId)
    {
        // Keeps only assignments whose requirement carries a connector requirement id that is
        // neither null nor Guid.Empty, meaning requirements linked through a connector. The
        // Requirement navigation is resolved inside the database query.
        var requirementIds = await GetQueryable<RequirementTestCaseAssignmentEntity>()
            .Where(elem => elem.TestCaseId == testCaseId
                && elem.Requirement.ConnectorRequirementId != Guid.Empty
                && elem.Requirement.ConnectorRequirementId != null)
            .Select(col => col.RequirementId)
            .ToListAsync(CancellationToken);

        return _mapper.Map<IEnumerable<Guid>>(requirementIds);
    }

    /// <summary>
    /// Unlike the connector variant, this returns every assigned requirement id. It returns an
    /// empty sequence when the test case has none.
    /// </summary>
    public async Task<IEnumerable<Guid>> GetRequirementIdsForTestCaseAsync(Guid testCaseId)
    {
        return await GetQueryable<RequirementTestCaseAssignmentEntity>()
            .Where(elem => elem.TestCaseId == testCaseId)
            .Select(col => col.RequirementId)
            .ToListAsync(CancellationToken);
    }

    public async Task<Guid?> GetFolderIdForTestCaseAsync(Guid id)
    {
        using var _ = _operationContextAccessor.SetScoped(op => op.WithProjectFilteringDisabled());

        // FirstAsync throws when no test case has this id, so an unknown id raises an exception
        // instead of returning null. A null result means the test case exists but has no FolderId.
        // Filtering is disabled so the test case is found regardless of the current project.
        return (await GetQueryable().FirstAsync(e => e.Id == id, CancellationToken))?.FolderId;
    }
}
