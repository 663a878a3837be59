/*
 * Serves read queries over test cases: matching automation ids within the projects the current
 * user can access, paging a project's test cases by label, and fetching one test case by key. Each
 * query starts from GetQueryable and uses the service's CancellationToken.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Abstractions;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>, ITestCaseService, ICloneService<CloneTestCase>, ITestCaseQueryService
{
    public async Task<IEnumerable<TestCaseDto>> GetWithAutomationIdsAsync(IList<Guid> automationIds)
    {
        // An empty id list returns at once, so neither the project-access lookup nor the database
        // query runs.
        if (automationIds.Count == 0)
        {
            return Enumerable.Empty<TestCaseDto>();
        }

        // Test cases in projects the user cannot reach are left out of the result without any
        // error.
        var validProjectIds = await _projectService.GetProjectIdsAccessibleByCurrentUserAsync();

        // ProjectTo maps to the DTO inside the query, so only the DTO's columns are read. The null
        // check comes before AutomationId.Value is used.
        var testCases = await _mapper.ProjectTo<TestCaseDto>(GetQueryable().Where(testCase => validProjectIds.Contains(testCase.ProjectId)
            && testCase.AutomationId != null
            && automationIds.Contains(testCase.AutomationId.Value)))
           .ToListAsync(CancellationToken);

        return testCases;
    }

    public async Task<PagingModel<TestCaseDto>> GetByLabelAsync(SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel, PagingSortingRequestModel pagingSortingRequestModel)
    {
        _logger.LogDebug("{Method}(): {Request}", nameof(GetByLabelAsync), searchObjectByLabelsRequestModel);

        // Duplicate labels are removed before the limit check, so ["a","a","b"] counts as 2
        // against MaxObjectCountPerRequest.
        var labels = searchObjectByLabelsRequestModel.Labels.ToHashSet();
        if (labels.Count > _applicationConfiguration.MaxObjectCountPerRequest)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.MaxEntitiesCountExceeded, string.Format(CultureInfo.InvariantCulture, ErrorCodes.Validation_Per_Request_Max_Label_Count_Exceeded, _applicationConfiguration.MaxObjectCountPerRequest));
        }

        var searchQuery = GetQueryable();

        searchQuery = searchQuery.Where(tc => tc.ProjectId == searchObjectByLabelsRequestModel.ProjectId);

        // A test case matches when it has at least one of the requested labels, not all of them.
        searchQuery = searchQuery.Where(tc => tc.ObjectLabels.Any(ol => labels.Contains(ol.Name)));

        // Apply sorting 
        if (!string.IsNullOrWhiteSpace(pagingSortingRequestModel.OrderBy))
        {
            // Sorting is applied only when OrderBy is not blank. Otherwise the query keeps its
            // existing order.
            searchQuery = searchQuery.Sort(pagingSortingRequestModel.OrderBy);
        }

        // The helper applies Skip and Top to the filtered query and maps the current page to DTOs.
        return await PagingModel<TestCaseDto>.PagingSkipTakeAsync(_mapper, searchQuery, pagingSortingRequestModel.Top, pagingSortingRequestModel.Skip, CancellationToken);
    }    

    public async Task<TestCaseDto> GetByObjKeyAsync(string objKey, Guid projectId)
    {
        // An empty project id means no project scope, so the lookup falls back to the key-only
        // overload.
        if (projectId == Guid.Empty)
        {
            return await GetByObjKeyAsync(objKey);
        }

        var entity = await GetQueryable()
        .FirstOrDefaultAsync(f => f.ObjKey == objKey && f.ProjectId == projectId, CancellationToken);

        if (entity == null)
        {
            // The error details carry both the key and the project id that were searched.
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestCase, new Dictionary<string, object> { { nameof(objKey), objKey }, { nameof(projectId), projectId } });
        }

        return MapToDto(entity);
    }
}
