/*
 * Returns one page of a project's test cases, mapped to the DTO type T, optionally dropping cases
 * that have an automation id, sorting by a legacy sort expression and filtering by a search term.
 * Each filter is added to the same query, which is then handed to PagingModel.Paging with the
 * mapper, page size and page number.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext,
        TestCaseEntity, TestCaseDto>,
    ITestCaseService,
    ICloneService<CloneTestCase>,
    ITestCaseQueryService
{

    public async Task<PagingModel<T>> GetByProjectIdPagedAndSortedWithSearchAsync<T>(System.Guid projectId, PagingAndSortingRequestModel requestModel, string searchToken, bool showCasesWithAutomationdId) where T : TestCaseDto
    {
        _logger.LogDebug("{Method} {Page}, {PageSize}, {SortQuery}, {ProjectId}, {SearchToken}, {ShowCasesWithAutomationdId}", nameof(GetByProjectIdPagedAndSortedWithSearchAsync), requestModel.Page, requestModel.PageSize, requestModel.SortQuery, projectId, searchToken, showCasesWithAutomationdId);
        // Stays null unless both Page and PageSize are positive, so a request with Page 0 gets
        // null back rather than an empty page.
        PagingModel<T> result = null;

        var query = GetQueryable().Where(t => t.ProjectId == projectId);

        if (!showCasesWithAutomationdId)
        {
            // When the flag is false, only cases whose AutomationId is null are kept.
            query = query.Where(t => t.AutomationId == null);
        }

        if (!string.IsNullOrEmpty(requestModel.SortQuery))
        {
            // A null or empty SortQuery leaves the query unsorted.
            query = query.SortLegacy(requestModel.SortQuery);
        }

        if (requestModel.Page > 0 && requestModel.PageSize > 0)
        {
            // A null search token, or one shorter than three characters, is ignored. For example,
            // "ab" returns the unfiltered page, while "abc" keeps only cases whose Name or ObjKey
            // contains "abc".
            if (searchToken?.Length >= 3)
            {
                query = query.Where(s => s.Name.Contains(searchToken)
                                         || s.ObjKey.Contains(searchToken));
            }
            // The cancellation token comes from the service's own CancellationToken member, not
            // from a parameter of this method.
            result = await PagingModel<T>.Paging(_mapper, query, requestModel.PageSize, requestModel.Page, CancellationToken);
        }

        return result;
    }

    
}
