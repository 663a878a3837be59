/*
 * Publishes domain events after test execution updates and builds filtered, sorted queries over
 * test executions. OnAfterUpdate picks which events to raise from the runtime type of the command
 * behind the update. The filter helpers each take an IQueryable and return a narrowed one, so they
 * compose lazily and nothing runs until a caller materializes the query, as
 * GetExportableWithStatsAsync does with ToListAsync. There are two query paths:
 * FetchTestExecutionsAndApplyFilters for paging, and FetchFilteredTestExecutionsQuerable, which
 * chains the Apply helpers and then projects each row to a stats view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestExecutionService : BaseEntityWithIdService<TestManagementDbContext, TestExecutionEntity, TestExecutionDto>, ITestExecutionService,ITestExecutionQueryService
{
    /// <summary>
    /// Receives the updated entity and the command that caused the update, and switches on the
    /// command's runtime type; a command matching none of the cases publishes nothing.
    /// </summary>
    protected override async Task OnAfterUpdate(TestExecutionEntity entity, ICommand command)
    {
        switch (command)
        {
            case UpdateTestExecutionFromImport:
                // The event is mapped from the updated entity, and the command's correlation id is
                // copied onto it so the event can be tied back to the request.
                await PublishFromAsync<TestExecutionUpdated>(entity, e => e.CorrelationId = command.CorrelationId);
                break;
            case StartTestExecution:
                // Unlike the import case, this event is built from the command, not from the
                // entity.
                await PublishFromAsync<TestExecutionStarted>(command);
                break;
            case StartTestReExecution:
                // A re-execution raises two events in this order: the updated state from the
                // entity first, then the started event from the command.
                await PublishFromAsync<TestExecutionUpdated>(entity, e => e.CorrelationId = command.CorrelationId);
                await PublishFromAsync<TestReExecutionStarted>(command);
                break;
            case SetReportingDate setReportingDate:
                // Built by hand from the command's fields alone; the entity is not read.
                var evt = new TestExecutionReportingDateChanged
                {
                    CorrelationId = setReportingDate.CorrelationId,
                    Id = setReportingDate.TestExecutionId,
                    ReportingDate = setReportingDate.ReportingDate,
                };
                await PublishAsync(evt);
                break;
            case FinishTestExecution finishTestExecution:
                // ProjectTo turns the mapping into part of the query, so only the result DTO
                // columns for this execution's test case logs are loaded, and the
                // CancellationToken is honored.
                var results = await _mapper.ProjectTo<TestCaseResultDto>(GetQueryable<TestCaseLogEntity>().Where(tcl => tcl.TestExecutionId.Equals(entity.Id)))
                .ToListAsync(CancellationToken);
                var testExecutionFinished = new TestExecutionFinished
                {
                    CorrelationId = finishTestExecution.CorrelationId,
                    Id = finishTestExecution.Id,
                    ProjectId = entity.ProjectId,
                    TestCaseResults = results,
                    ExecutionFinished = entity.ExecutionFinished!.Value,
                    ExecutionStart = entity.ExecutionStart!.Value,
                    Status = entity.Status
                };
                await PublishAsync(testExecutionFinished);
                break;
            case FinishTestReExecution finishTestReExecution:
                // The log service is resolved from a new scope, and that scope and its services
                // are disposed when the using block ends, after the event has been published.
                using (IServiceScope scope = _serviceScopeFactory.CreateScope())
                {
                    var tcLogService = scope.ServiceProvider.GetRequiredService<Abstractions.ServiceInterfaces.ITestCaseLogService>();
                    var testCaseLogs = await tcLogService.GetAllByExecutionIdAsync(entity.Id);

                    // Here the logs are loaded first and mapped in memory with Map, not ProjectTo;
                    // no correlation id is set directly, and UseEventContext applies context from
                    // _operationContextAccessor instead.
                    var testReExecutionFinished = new TestReExecutionFinished { Id = finishTestReExecution.Id, ProjectId = entity.ProjectId, TestCaseResults = _mapper.Map<IEnumerable<TestCaseResultDto>>(testCaseLogs), Status = entity.Status }
                                                        .UseEventContext(_operationContextAccessor);
                    await PublishAsync(testReExecutionFinished);
                }

                break;
        }
    }

    private Task<TestExecutionEntity?> GetTestExecutionEntity(Guid id) => FindEntityByIdAsync(id, true);

    /// <summary>
    /// Adds per-execution counts of Passed, Failed and None logs; logs with any other Result value
    /// appear in none of the three. The result stays an IQueryable, so the counts run as part of
    /// the same query.
    /// </summary>
    private static IQueryable<TestExecutionWithStatsView> ConvertToTestExecutionWithStatsViews(IQueryable<TestExecutionEntity> testExecutionEntities)
    {
        return testExecutionEntities
            .Select(te => new TestExecutionWithStatsView
            {
                TestExecution = te,
                Passed = te.TestCaseLogs.Count(c => c.Result == Result.Passed),
                Failed = te.TestCaseLogs.Count(c => c.Result == Result.Failed),
                None = te.TestCaseLogs.Count(c => c.Result == Result.None)
            });
    }

    private IQueryable<TestExecutionEntity> GetFilteredQueryForPaging(TestExecutionsRequestModel requestModel)
    {
        var testExecution = FetchTestExecutionsAndApplyFilters(requestModel);
        return testExecution;
    }

    /// <summary>
    /// Reads one page of filtered executions with their stats and maps it to export DTOs.
    /// </summary>
    private async Task<List<TestExecutionWithStatsExportDto>> GetExportableWithStatsAsync(
        TestExecutionsFilterRequestModel requestModel)
    {
        var testExecutionwithStatsView =
            FetchFilteredTestExecutionsQuerable(requestModel);
        // Skip and Take apply after the filters and ordering; with no OrderBy, the rows that land
        // on a page are not fixed by this query.
        var testExecutionWithStatList = await testExecutionwithStatsView.Skip(requestModel.Skip).Take(requestModel.Top).ToListAsync(CancellationToken);
        var testExecutionWithStatsExportDtoList =
            _mapper.Map<List<TestExecutionWithStatsExportDto>>(testExecutionWithStatList);
        foreach (var item in testExecutionWithStatsExportDtoList)
        {
            // Total leaves out None results: with 5 passed, 2 failed and 3 none, Total is 7.
            item.Total = item.Passed + item.Failed;
        }
        return testExecutionWithStatsExportDtoList;
    }

    private IQueryable<TestExecutionEntity> FetchTestExecutionsAndApplyFilters(TestExecutionsRequestModel requestModel)
    {
        var entities = GetQueryable();
        // ProjectId is nullable here, so only null skips the filter; Guid.Empty would be matched
        // literally, unlike ApplyProjectIdFilter.
        if (requestModel.ProjectId.HasValue) entities = entities.Where(t => t.ProjectId == requestModel.ProjectId.Value);
        if (requestModel.TestSetId.HasValue) entities = entities.Where(t => t.TestSetId == requestModel.TestSetId.Value);

        if (!string.IsNullOrWhiteSpace(requestModel.Search))
        {
            // The trimmed value is written back onto the caller's request model.
            requestModel.Search = requestModel.Search.Trim();
            // A prefix match: "Smoke" matches "Smoke run 1" but not "Nightly Smoke".
            entities = entities.Where(te => te.Name.StartsWith(requestModel.Search));
        }
        if (!string.IsNullOrWhiteSpace(requestModel.OrderBy))
            entities = entities.Sort(requestModel.OrderBy);
        
        return entities;
    }

    private IQueryable<TestExecutionWithStatsView> FetchFilteredTestExecutionsQuerable(
        TestExecutionsFilterRequestModel testExecutionsFilterRequestModel)
    {
        // The filters only narrow the set, so their order does not change which rows match;
        // ordering is applied last, before the projection, so the stats views keep it.
        var entities = GetQueryable();
        entities = ApplyProjectIdFilter(entities, testExecutionsFilterRequestModel.ProjectId);
        entities = ApplyTestSetFilter(entities, testExecutionsFilterRequestModel.TestSetId);
        entities = ApplyStatusFilter(entities, testExecutionsFilterRequestModel.ExecutionStatus);
        entities = ApplyExecutionTypeFilter(entities, testExecutionsFilterRequestModel.ExecutionType);
        entities = ApplyExecutionFinishedFilter(entities, testExecutionsFilterRequestModel.ExecutionFinishedInterval);
        entities = ApplySearchFilter(entities, testExecutionsFilterRequestModel.Search);
        entities = ApplyOrderBy(entities, testExecutionsFilterRequestModel.OrderBy);
        return ConvertToTestExecutionWithStatsViews(entities);
    }

    private static IQueryable<TestExecutionEntity> ApplyExecutionFinishedFilter(
        IQueryable<TestExecutionEntity> entities, TestExecutionFinishedInterval? finishedInterval)
    {
        // Enum.IsDefined skips the filter for values that no enum member defines. A defined value
        // with no case below keeps timeToCompare at the current time.
        if (finishedInterval != null && Enum.IsDefined(finishedInterval.Value))
        {
            var timeToCompare = DateTime.UtcNow;
            switch (finishedInterval.Value)
            {
                case TestExecutionFinishedInterval.LastHour:
                    timeToCompare = DateTime.UtcNow.AddHours(-1);
                    break;
                case TestExecutionFinishedInterval.LastDay:
                    timeToCompare = DateTime.UtcNow.AddDays(-1);
                    break;
                case TestExecutionFinishedInterval.LastWeek:
                    timeToCompare = DateTime.UtcNow.AddDays(-7);
                    break;
                case TestExecutionFinishedInterval.Last30Days:
                    timeToCompare = DateTime.UtcNow.AddDays(-30);
                    break;
            }

            // Strict greater-than against a UTC cutoff: with LastDay evaluated at 12:00 UTC, only
            // executions finished after 12:00 UTC the previous day remain.
            entities = entities.Where(t => t.ExecutionFinished > timeToCompare);
        }

        return entities;
    }

    private static IQueryable<TestExecutionEntity> ApplyOrderBy(IQueryable<TestExecutionEntity> entities, string orderBy)
    {
        if (!orderBy.IsNullOrWhiteSpace()) entities = entities.Sort(orderBy);

        return entities;
    }

    private static IQueryable<TestExecutionEntity> ApplyProjectIdFilter(IQueryable<TestExecutionEntity> entities, Guid projectId)
    {
        // The project id is not nullable here, so Guid.Empty stands for no filter.
        if (!projectId.Equals(Guid.Empty)) entities = entities.Where(t => t.ProjectId == projectId);

        return entities;
    }

    private static IQueryable<TestExecutionEntity> ApplyTestSetFilter(IQueryable<TestExecutionEntity> entities, Guid? testSetId)
    {
        // Null means no test set filter; any other value, Guid.Empty included, is matched exactly.
        if (testSetId != null) entities = entities.Where(t => t.TestSetId == testSetId.Value);

        return entities;
    }

    private static IQueryable<TestExecutionEntity> ApplyExecutionTypeFilter(IQueryable<TestExecutionEntity> entities, ExecutionType? executionType)
    {
        if (executionType != null) entities = entities.Where(t => t.ExecutionType == executionType.Value);
        return entities;
    }

    private static IQueryable<TestExecutionEntity> ApplySearchFilter(IQueryable<TestExecutionEntity> entities, string search)
    {
        if (!search.IsNullOrWhiteSpace())
        {
            // Trimmed only locally; the caller's string is left as it was.
            search = search.Trim();
            entities = entities.Where(te => te.Name.StartsWith(search));
        }

        return entities;
    }

    private static IQueryable<TestExecutionEntity> ApplyStatusFilter(IQueryable<TestExecutionEntity> entities,
        TestExecutionStatus? executionStatus)
    {
        // As with the finished interval, a value that no enum member defines skips the filter
        // instead of matching nothing.
        if (executionStatus != null && Enum.IsDefined(executionStatus.Value))
            entities = entities.Where(t => t.Status == executionStatus.Value);

        return entities;
    }
}
