/*
 * Reads test executions in three ways: a single execution by id, a filtered list for export, and a
 * filtered page with statistics. Export and the stats page both run the same filtered query and
 * page it with the request's Skip and Top. After mapping, the single and paged results get the
 * test set's ObjKey and EnableCoverage copied in from a separate test set query.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestExecutionService : BaseEntityWithIdService<TestManagementDbContext, TestExecutionEntity, TestExecutionDto>, ITestExecutionService, ITestExecutionQueryService
{
    public async Task<TestExecutionWithStatsDto?> GetTestExecutionById(Guid id)
    {
        // SingleOrDefaultAsync throws if more than one row matches the id; when none match, a
        // not-found error carrying the id is thrown instead of returning null.
        var testExecution = await ConvertToTestExecutionWithStatsViews(GetQueryable().Where(c => c.Id == id))
            .SingleOrDefaultAsync(CancellationToken);
        if (testExecution == null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestExecution, new KeyValuePair<string, object>(nameof(id), id));
        }
        var testExecutionWithStatsDto = _mapper.Map<TestExecutionWithStatsDto>(testExecution);
        // The test set lookup runs only when the execution has a test set; if that row is not
        // found, the mapped values are left as they are.
        if(testExecutionWithStatsDto.TestSetId is not null)
        {
            var testSet = await GetQueryable<TestSetEntity>().Where(x => x.Id == testExecutionWithStatsDto.TestSetId).SingleOrDefaultAsync(CancellationToken);
            if (testSet != null)
            {
                testExecutionWithStatsDto.TestSetObjKey = testSet.ObjKey;
                testExecutionWithStatsDto.EnableCoverage = testSet.EnableCoverage;
            }
        }
        return testExecutionWithStatsDto;
    }

    public async Task<List<TestExecutionWithStatsExportDto>> FetchFilteredTestExecutionsForExport(TestExecutionsFilterRequestModel requestModel)
    {
        var filteredTestExecutionsWithStats = await FetchFilteredTestExecutionsQuerable(requestModel)
            .Skip(requestModel.Skip)
            .Take(requestModel.Top)
            .ToListAsync(CancellationToken);
        var exportTestExecutions = _mapper.Map<List<TestExecutionWithStatsExportDto>>(filteredTestExecutionsWithStats);

        foreach(var exportTestExecution in exportTestExecutions)
        {
            // Total is recomputed as Passed plus Failed; for example, 7 passed and 3 failed give
            // 10.
            exportTestExecution.Total = exportTestExecution.Passed + exportTestExecution.Failed;
        }

        return exportTestExecutions;
    }

    public async Task<PagingModel<TestExecutionDto>> GetTestExecutions(TestExecutionsInsightsRequestModel requestModel)
    {
        var query = GetQueryable();

        // A non-empty id list takes precedence, so the type, finished-interval, status and search
        // filters are skipped. An empty or null list falls through to those filters. Ordering is
        // applied in both cases.
        if (requestModel.TestExecutionIds?.Any() == true)
        {
            query = query.Where(tEx => requestModel.TestExecutionIds.Contains(tEx.Id));
        }
        else
        {
            query = ApplyExecutionTypeFilter(query, requestModel.ExecutionType);
            query = ApplyExecutionFinishedFilter(query, requestModel.ExecutionFinishedInterval);
            query = ApplyStatusFilter(query, requestModel.ExecutionStatus);
            query = ApplySearchFilter(query, requestModel.Search);
        }

        query = ApplyOrderBy(query, requestModel.OrderBy);

        var testExecution = await PagingModel<TestExecutionDto>.PagingSkipTakeAsync(_mapper, query, requestModel.Top, requestModel.Skip, CancellationToken);

        return testExecution;
    }

    public async Task<PagingModel<TestExecutionWithStatsDto>> GetTestExecutionsWithStats(TestExecutionsFilterRequestModel testExecutionsFilterRequestModel)
    {
        var filteredTestExecutionsWithStats = FetchFilteredTestExecutionsQuerable(testExecutionsFilterRequestModel);

        // The count runs before Skip and Take so it covers every filtered row. For example, 45
        // matches with Skip 40 and Top 20 return 5 items and a total of 45.
        var totalRecords = await filteredTestExecutionsWithStats.CountAsync(CancellationToken);

        var pagedTestExecutionsWithStats = await filteredTestExecutionsWithStats
            .Skip(testExecutionsFilterRequestModel.Skip)
            .Take(testExecutionsFilterRequestModel.Top)
            .ToListAsync(CancellationToken);

        var withStatses = _mapper.Map<List<TestExecutionWithStatsDto>>(pagedTestExecutionsWithStats);
        // Distinct, non-null test set ids from the current page let a single query load all needed
        // test sets instead of one query per row.
        var testSetIds = pagedTestExecutionsWithStats.Select(x => x.TestSetId).Where(x => x != null).Distinct().ToArray();
        var testSets = await GetQueryable<TestSetEntity>().Where(x => testSetIds.Contains(x.Id)).ToArrayAsync(CancellationToken);
        var testSetsDictionary = testSets.ToDictionary(x => x.Id);
        foreach (var withStats in withStatses)
        {
            // Rows with no test set, or whose test set was not returned, keep the values produced
            // by the mapper.
            if (withStats.TestSetId != null && testSetsDictionary.TryGetValue((Guid)withStats.TestSetId, out TestSetEntity? value))
            {
                withStats.TestSetObjKey = value.ObjKey;
                withStats.EnableCoverage = value.EnableCoverage;
            }
        }

        // The total count is set on every response, whatever the request asked for.
        var pageModel = new PagingModel<TestExecutionWithStatsDto>()
        {
            Value = [.. withStatses],
            IfTotalCountRequestedThenTotalCount = totalRecords
        };

        return pageModel;
    }
}
