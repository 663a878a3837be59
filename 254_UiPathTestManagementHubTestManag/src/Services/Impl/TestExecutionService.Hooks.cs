/*
 * Adds test-execution behaviour to the generic entity service: listing queries with filtering and
 * paging, plus hooks around create, update and delete. The create and update hooks switch on the
 * command's runtime type to set status, reporting date, run number and timestamps, then hand over
 * to the base hook. Deletion publishes a TestExecutionDeleted event first and starts cleanup once
 * the record is gone. The stats listing fills in each row's test set object key with a single
 * batched lookup.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

#region TEST_EXECUTION_SERVICE
public partial class TestExecutionService : BaseEntityWithIdService<TestManagementDbContext, TestExecutionEntity, TestExecutionDto>,
                                    ITestExecutionService, ITestExecutionQueryService
{
    public Task HardDeleteAsync(Guid id)
    {
        // Removes rows matching this single id through the base helper and returns its task
        // without awaiting it.
        return SlimHardDeleteEntitiesAsync<TestExecutionEntity>(x => x.Id == id);
    }

    #region BULK-OPERATIONS
    #endregion BULK-OPERATIONS


    #region GET_TEST_EXECUTIONS
    public async Task<PagingModel<TestExecutionDto>> GetFilteredTestExecutionsAsync(TestExecutionsInsightsRequestModel requestModel)
    {
        IQueryable<TestExecutionEntity> testExecutions = GetQueryable();

        // A non-empty id list replaces every other filter, but ordering and paging still apply. A
        // null or empty list falls through to the filter chain instead.
        if (requestModel.TestExecutionIds?.Any() == true)
            testExecutions = testExecutions.Where(tEx => requestModel.TestExecutionIds.Contains(tEx.Id));
        else
        {
            testExecutions = ApplyExecutionTypeFilter(testExecutions, requestModel.ExecutionType);
            testExecutions = ApplyExecutionFinishedFilter(testExecutions, requestModel.ExecutionFinishedInterval);
            testExecutions = ApplyStatusFilter(testExecutions, requestModel.ExecutionStatus);
            testExecutions = ApplySearchFilter(testExecutions, requestModel.Search);
        }

        // Ordering is applied after filtering so that Skip and Top page through a defined order.
        testExecutions = ApplyOrderBy(testExecutions, requestModel.OrderBy);

        return await PagingModel<TestExecutionDto>.PagingSkipTakeAsync(_mapper, testExecutions,
                                                                       requestModel.Top, requestModel.Skip, CancellationToken);
    }

    public async Task<PagingModel<TestExecutionWithStatsDto>> GetFilteredTestExecutionsAsync(TestExecutionsFilterRequestModel testExecutionsFilterRequestModel)
    {
        IQueryable<TestExecutionWithStatsView> withStats = FetchFilteredTestExecutionsQuerable(testExecutionsFilterRequestModel);

        // The count is taken before Skip and Take so that it covers every filtered row. For
        // example, 120 matches with Skip 20 and Top 10 give a total of 120 and a page of ten rows.
        int totalItems = await withStats.CountAsync();
        List<TestExecutionWithStatsView> testExecutionsWithStatsViewList =
            await withStats.Skip(testExecutionsFilterRequestModel.Skip).Take(testExecutionsFilterRequestModel.Top).ToListAsync();

        List<TestExecutionWithStatsDto> testExecutionsWithStatsDtoList = _mapper.Map<List<TestExecutionWithStatsDto>>(testExecutionsWithStatsViewList);

        List<Guid?> testSetIdList = testExecutionsWithStatsDtoList.Select(x => x.TestSetId).ToList();
        // Fetches the test sets for the whole page in one query instead of one query per row.
        TestSetEntity[] testSetList = await GetQueryable<TestSetEntity>().Where(x => testSetIdList.Contains(x.Id)).ToArrayAsync(CancellationToken);
        var mapTestSetIdToTestSetEntity = testSetList.ToDictionary(u => u.Id);

        foreach (TestExecutionWithStatsDto testExecution in testExecutionsWithStatsDtoList)
        {
            // Rows with no test set id, or whose test set was not found, keep their TestSetObjKey
            // unchanged.
            if (testExecution.TestSetId.HasValue &&
                mapTestSetIdToTestSetEntity.ContainsKey(testExecution.TestSetId.Value))
            {
                testExecution.TestSetObjKey = mapTestSetIdToTestSetEntity[testExecution.TestSetId.Value].ObjKey;
            }
        }

        // The earlier totalItems is passed in because the list holds only the current page.
        return PagingModel<TestExecutionWithStatsDto>.PagingSkipTake(_mapper, testExecutionsWithStatsDtoList,
                                                                      testExecutionsFilterRequestModel.Top, testExecutionsFilterRequestModel.Skip, totalItems);
    }
    #endregion GET_TEST_EXECUTIONS

    #region TEST_EXECUTION_UPDATES
    public async Task UpdateEnforceExecutionOrderAsync(UpdateEnforceExecutionOrder updateEnforceExecutionOrder)
    {
        // The command's TestExecutionId selects which execution is updated.
        await UpdateEntityAsync(updateEnforceExecutionOrder, updateEnforceExecutionOrder.TestExecutionId);
    }
    #endregion TEST_EXECUTION_UPDATES
    protected override Task OnBeforeDelete(TestExecutionEntity entity, ICommand command)
    {
        // The event is published before the entity is removed and carries the command's
        // correlation id.
        var testExecutionDeleted = new TestExecutionDeleted
        {
            Id = entity.Id,
            CorrelationId = command.CorrelationId,
        };
        return PublishAsync(testExecutionDeleted);
    }

    protected override Task OnAfterDelete(TestExecutionEntity entity, ICommand command)
    {
        // Cleanup is keyed only by the deleted execution's id.
        return TriggerTestExecutionCleanUpAsync(entity.Id);
    }

    protected override Task OnBeforeCreate(TestExecutionEntity entity, ICommand command)
    {
        // Command types not listed here leave the entity exactly as created.
        switch (command)
        {
            case CreateTestExecution:
                entity.Status = TestExecutionStatus.Pending;
                break;

            // Imported and Studio executions arrive already run, so their reporting date takes the
            // recorded start.
            case CreateTestExecutionFromImport or CreateTestExecutionFromStudio:
                entity.ReportingDate = entity.ExecutionStart;
                break;
        }

        return base.OnBeforeCreate(entity, command);
    }

    protected override Task OnBeforeUpdate(TestExecutionEntity entity, ICommand command)
    {
        switch (command)
        {
            case UpdateTestExecutionFromImport updateTestExecutionFromImport:
                // On the first run the reporting date follows the imported start. On later runs
                // the command's start and finish are overwritten with the values the entity
                // already holds, so these fields carry the stored times rather than the imported
                // ones.
                if (entity.RunId == 1)
                    entity.ReportingDate = entity.ExecutionStart;
                else
                {
                    updateTestExecutionFromImport.ExecutionStart = entity.ExecutionStart;
                    updateTestExecutionFromImport.ExecutionFinished = entity.ExecutionFinished;
                }
                break;

            case StartTestExecution:
                // The start and the reporting date share the same UTC instant.
                entity.ReportingDate = entity.ExecutionStart = DateTime.UtcNow;
                entity.Status = TestExecutionStatus.Running;
                break;

            case StartTestReExecution startTestReExecution:
                entity.RunId++;
                entity.Status = TestExecutionStatus.Running;
                entity.ExecutionType = startTestReExecution.ExecutionType;
                break;

            case SetReportingDate setReportingDate:
                entity.ReportingDate = setReportingDate.ReportingDate;
                break;

            // Only autonomous or Studio-sourced executions are cancelled here; any other finish
            // falls through unchanged. The start is filled only when it is missing, so an
            // execution that never started ends with a start and a finish a moment apart.
            case FinishTestExecution when entity.ExecutionType is ExecutionType.Autonomous || entity.Source == Source.Studio:
                entity.ExecutionStart ??= DateTime.UtcNow;
                entity.ExecutionFinished = DateTime.UtcNow;
                entity.Status = TestExecutionStatus.Cancelled;
                break;

            // Autonomous re-executions are cancelled without touching their timestamps.
            case FinishTestReExecution when entity.ExecutionType is ExecutionType.Autonomous:
                entity.Status = TestExecutionStatus.Cancelled;
                break;
        }

        // The base hook runs after these adjustments, so it sees the updated fields.
        return base.OnBeforeUpdate(entity, command);
    }

    protected override Task OnAfterCreate(TestExecutionEntity entity, ICommand command)
    {
        // The event is built after creation, so it carries the stored id and the status set in
        // OnBeforeCreate.
        return PublishFromAsync<TestExecutionCreated>(entity, e =>
        {
            e.Id = entity.Id;
            e.Status = entity.Status;
            e.CorrelationId = command.CorrelationId;
        });
    }
}
#endregion TEST_EXECUTION_SERVICE
