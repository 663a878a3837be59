/*
 * Returns paged test executions with their statistics and applies command-specific changes to a
 * test execution. The filtered-request path counts all matches, fetches one page, maps it to DTOs
 * and fills in each row's test set ObjKey from a single batched lookup. The other paging path
 * hands the unpaged query to the shared paging helper. UpdateVersionNo handles three command types
 * itself and publishes an event for each; it passes every other command to the base
 * implementation.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Logging.Serilog;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Storage;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.ServiceInterfaces.ExecutionContext;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces.Internal;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.QueryValidators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestExecutionService : BaseEntityWithIdService<TestManagementDbContext, TestExecutionEntity, TestExecutionDto>, ITestExecutionService, ITestExecutionQueryService
{
    public async Task<PagingModel<TestExecutionWithStatsDto>> GetTestExecutionsWithStatsPaginatedAsync(TestExecutionsFilterRequestModel testExecutionsFilterRequestModel)
    {
        var query = FetchFilteredTestExecutionsQuerable(testExecutionsFilterRequestModel);
        
        // The count runs before Skip/Take, so it is the total across all pages rather than the
        // page size.
        var count = await query.CountAsync();
        var testExecutionWithStatViews = await query.Skip(testExecutionsFilterRequestModel.Skip).Take(testExecutionsFilterRequestModel.Top).ToListAsync();

        var results = _mapper.Map<List<TestExecutionWithStatsDto>>(testExecutionWithStatViews);
        var testSetIdList = results.Select(x => x.TestSetId).ToList();
        // Loads every referenced test set in one query instead of one query per row.
        var testSets = await GetQueryable<TestSetEntity>().Where(x => testSetIdList.Contains(x.Id)).ToArrayAsync(CancellationToken);
        var testSetsDict = testSets.ToDictionary(u => u.Id);
        foreach (var res in results)
        {
            // Rows with a null TestSetId, or whose test set was not found, keep TestSetObjKey
            // unset. For example, page rows with TestSetIds A, null and B, where only A exists,
            // give only the first row an ObjKey.
            if (res.TestSetId != null && testSetsDict.ContainsKey(res.TestSetId.Value))
            {
                res.TestSetObjKey = testSetsDict[res.TestSetId.Value].ObjKey;
            }
        }

        // The results are already paged here, so the separately computed total count is passed in.
        return PagingModel<TestExecutionWithStatsDto>.PagingSkipTake(_mapper, results, testExecutionsFilterRequestModel.Top, testExecutionsFilterRequestModel.Skip,
            count, default);
    }

    public async Task<PagingModel<TestExecutionWithStatsDto>> GetPaginatedAsync(TestExecutionsRequestModel requestModel)
    {
        var data = GetFilteredQueryForPaging(requestModel);
        // The query stays unpaged; PagingSkipTakeAsync receives it together with Top and Skip.
        var testExecutionWithStatViews = ConvertToTestExecutionWithStatsViews(data);
        return await PagingModel<TestExecutionWithStatsDto>.PagingSkipTakeAsync(_mapper, testExecutionWithStatViews, requestModel.Top, requestModel.Skip, CancellationToken);
    }

    public async Task UpdateVersionNo(TestExecutionEntity entity, ICommand command)
    {
        // Each handled command returns early, so base.UpdateVersionNo runs only for commands not
        // matched below.
        if (command is SetReportingDate setReportingDateCommand)
        {
            entity.ReportingDateUtc = setReportingDateCommand.ReportingDateUtc;
            await PublishEventAsync(new TestExecutionReportingDateChanged(entity.Id, GetCurrentUser(), setReportingDateCommand.ReportingDateUtc));
            return;
        }

        if (command is FinishTestExecution finishTestExecutionCommand)
        {
            // Any TestSetStatus other than Successful, including unexpected values, sets the
            // entity to Failed.
            entity.Status = TestSetStatus.Successful.Equals(finishTestExecutionCommand.TestSetStatus) ? EntityStatus.Successful : EntityStatus.Failed;
            var testCaseResults = await _testCaseResultService.GetAllResultsByExecutionIdAsync(entity.Id);

            await PublishEventAsync(new TestExecutionFinished(entity.Id, testCaseResults));
            return;
        }

        if (command is FinishTestReExecution finishTestReExecutionCommand)
        {
            var testCaseResults = await _testCaseResultService.GetAllResultsByExecutionIdAsync(entity.Id);
            // The log service is resolved from a new scope, and that scope is disposed when the
            // method returns.
            using var scope = _serviceFactory.CreateScope();
            var _testCaseLogService = scope.ServiceProvider.GetRequiredService<ITestCaseLogService>();

            // A null EntityIds list is replaced with an empty list before the lookup.
            var logs = await _testCaseLogService.GetLatestMultipleTestCaseLogs(finishTestReExecutionCommand.EntityIds ?? new List<Guid>(), entity.Id);

            await PublishEventAsync(new TestReExecutionFinished(entity.Id, logs));

            return;
        }

        // All other command types fall through to the base handling.
        await base.UpdateVersionNo(entity, command);
    }
}
