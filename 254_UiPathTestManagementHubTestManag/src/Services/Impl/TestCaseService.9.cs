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
    public async Task<TestCaseDto> GetTestCaseDtoByKeyAsync(string objKey)
    {
        // Several test cases can share one key; ordering by creation time descending makes the
        // newest one win.
        var entity = await GetQueryable().Where(testCase => testCase.ObjKey == objKey).OrderByDescending(testCase => testCase.Created).FirstOrDefaultAsync(CancellationToken);
        if (entity == null)
        {
            // A key with no match throws rather than returning null, and the key is attached to
            // the error.
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestCase, new KeyValuePair<string, object>(nameof(objKey), objKey));
        }
        return MapToDto(entity);
    }

    public async Task<PagingModel<T>> GetByProjectIdPagedAndSortedWithSearchAsync<T>(System.Guid projectId, PagingAndSortingRequestModel requestModel, string searchToken, bool showCasesWithAutomationdId) where T : TestCaseDto
    {
        _logger.LogDebug("{Method} {Page}, {PageSize}, {SortQuery}, {ProjectId}, {SearchToken}, {ShowCasesWithAutomationdId}", nameof(GetByProjectIdPagedAndSortedWithSearchAsync), requestModel.Page, requestModel.PageSize, requestModel.SortQuery, projectId, searchToken, showCasesWithAutomationdId);
        PagingModel<T> result = null;

        var query = GetQueryable().Where(t => t.ProjectId == projectId);

        // When the flag is false, only test cases without an automation id are listed.
        if (!showCasesWithAutomationdId)
        {
            query = query.Where(t => t.AutomationId == null);
        }

        if (!string.IsNullOrEmpty(requestModel.SortQuery))
        {
            query = query.SortLegacy(requestModel.SortQuery);
        }

        // A page or page size of zero or less skips the query entirely and returns null rather
        // than an empty page, so callers must handle a null result.
        if (requestModel.Page > 0 && requestModel.PageSize > 0)
        {
            if (searchToken?.Length >= 3)
            {
                // Only search tokens of three or more characters filter the query; shorter or null
                // tokens return the unfiltered page. The filter is applied after sorting, so it
                // narrows the sorted query without changing its order.
                query = query.Where(s => s.Name.Contains(searchToken)
                                         || s.ObjKey.Contains(searchToken));
            }
            result = await PagingModel<T>.Paging(_mapper, query, requestModel.PageSize, requestModel.Page, CancellationToken);
        }

        return result;
    }

    public async Task<IEnumerable<TestCaseDto>> FetchDynamicTestCasesListAsync(System.Guid testSetId)
    {
        var query = await this.FetchDynamicTestCasesQueryableAsync(testSetId);
        var mapper = _mapper;
        var result = await query.ToListAsync(CancellationToken);
        return mapper.Map<IEnumerable<TestCaseDto>>(result);   
    }
    
    public async Task<List<TestCaseExportDto>> GetTestCasesForProjectExport(TestCasesFilterRequestModel requestModel)
    {
        var query = GetQueryable()
            .TestCaseFilterByProject(requestModel.ProjectId);

        List<TestCaseEntity> testCaseEntities;
        testCaseEntities = await query
            .OrderByDescending(testCase => testCase.Created)
            .ToListAsync(CancellationToken);
        
        // Assignees are collected once and fetched in a single call, so export does not query
        // users per test case.
        var allAssigneeIds = testCaseEntities
            .Where(x => x.AssigneeId.HasValue)
            .Select(x => x.AssigneeId.GetValueOrDefault())
            .Distinct()
            .ToList();
        
        var assignees = (await _userService.GetByIdListAsync(allAssigneeIds))
            .ToDictionary(x => x.Id);
        
        var ids = testCaseEntities
            .Select(x => x.Id)
            .Distinct()
            .ToList();

        var allCustomFieldValuesByTestCase = await GetAllCustomFieldValuesByTestCase(ids);

        var allAssignmentsByTestCase = await _requirementTestCaseAssignmentService.GetAssignmentsByTestCaseIdsAsync(ids);
        
        var testCaseDtos = testCaseEntities
            .Select(testCaseEntity => new TestCaseExportDto(testCaseEntity)
            {
                AssignedTo = testCaseEntity.AssigneeId.HasValue ? assignees.GetValueOrDefault(testCaseEntity.AssigneeId.Value) : null,
                CustomFields = allCustomFieldValuesByTestCase.GetValueOrDefault(testCaseEntity.Id)?
                    .ToDictionary(x => x.CustomFieldKey ?? string.Empty, x => _dynamicPropertiesService.GetConvertedValue(x.CustomFieldType, x.JsonValue)),
                ExportRequirementTestCaseAssignmentEntity = allAssignmentsByTestCase.GetValueOrDefault(testCaseEntity.Id)?
                    .Select(r => new ExportRequirementTestCaseAssignmentEntity(r)
                    {
                            Requirement = r.Requirement
                    })
                    .ToList() 
            }).ToList();

        return testCaseDtos;
    }
}
