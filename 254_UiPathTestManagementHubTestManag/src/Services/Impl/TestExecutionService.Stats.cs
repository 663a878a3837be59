/*
 * Handles deleting, finishing, listing and reading test executions, plus a read that adds
 * per-execution stats. Deletion first loads the execution to capture its test case log ids,
 * deletes the execution through the base service, then soft-deletes those logs through a log
 * service resolved from a fresh DI scope. Both finish operations apply their command through the
 * base UpdateEntityAsync and map the result. The stats read projects one view row, filters its
 * metrics, and, when the row names a test set, replaces that row's test set details with the
 * stored test set or yields null if no matching set exists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestExecutionService : BaseEntityWithIdService<TestManagementDbContext, TestExecutionEntity, TestExecutionDto>, 
    ITestExecutionService, ITestExecutionQueryService
{
    public async Task DeleteTestExecution(DeleteTestExecution deleteTestExecution)
    {
        IQueryable<TestExecutionEntity> query = GetQueryable<TestExecutionEntity>();

        // SingleOrDefaultAsync yields null when no execution has this id and throws if more than
        // one does.
        var entity = await query.Where(c => c.Id == deleteTestExecution.Id).SingleOrDefaultAsync(CancellationToken);

        // The ids are read before the delete below; the Select is deferred, so they are enumerated
        // only when the bulk soft delete consumes them. A missing entity leaves this null.
        var testCaseLogIds = entity?.TestCaseLogs.Select(x => x.Id);

        await DeleteEntityAsync(deleteTestExecution, deleteTestExecution.Id);

        // The log service is resolved from its own scope; the using keeps that scope alive until
        // the awaited bulk delete has finished.
        using var scope = _serviceScopeFactory.CreateScope();
        var testCaseLogService = scope.ServiceProvider.GetRequiredService<ITestCaseLogService>();
        await testCaseLogService.BulkSoftDeleteAsync(testCaseLogIds);
    }

    public async Task<TestExecutionDto> FinishTestReExecution(FinishTestReExecution finishTestReExecution)
    {
        // The base update applies the command's changes to the entity with this id and returns the
        // updated entity for mapping.
        var testExecutionEntity = await UpdateEntityAsync(finishTestReExecution, finishTestReExecution.Id);

        return MapToDto(testExecutionEntity);
    }

    public async Task<TestExecutionDto> FinishTestExecution(FinishTestExecution finishTestExecution)
    {
        var testExecutionEntity = await UpdateEntityAsync(finishTestExecution, finishTestExecution.Id);

        return MapToDto(testExecutionEntity);
    }

    public async Task<PagingModel<TestExecutionDto>> GetTestExecutions(TestExecutionsRequestModel requestModel)
    {
        // Top and Skip from the request drive the page, with the mapper projecting entities to
        // DTOs inside the paging helper.
        var qry = GetFilteredQueryForPaging(requestModel);

        var result = await PagingModel<TestExecutionDto>.PagingSkipTakeAsync(_mapper, qry, 
            requestModel.Top, requestModel.Skip, CancellationToken);

        return result;
    }

    public async Task<TestExecutionDto> GetTestExecution(Guid id)
    {
        var entity = await GetTestExecutionEntity(id);

        return _mapper.Map<TestExecutionDto>(entity);
    }

    public async Task<TestExecutionWithStatsDto> GetTestExecutionWithStats(Guid id)
    {
        IQueryable<TestExecutionEntity> query = GetQueryable<TestExecutionEntity>();

        // Every view column is copied across unchanged except Metrics, which is rebuilt from the
        // execution's test case logs.
        var testExecutionWithStatsEntity = await (from tse in GetQueryable<TestExecutionWithStatsView>()
            where tse.Id == id
            select new TestExecutionWithStatsView()
            {
                // Metrics come only from logs whose ReportingState is Reportable and whose
                // attachment is neither Deleted nor Invalid; metrics of all such logs are
                // flattened into one sequence.
                AddedBy = tse.AddedBy,
                Bindings = tse.Bindings,
                Device = tse.Device,
                Duration = tse.Duration,
                EndTime = tse.EndTime,
                Id = tse.Id,
                Job = tse.Job,
                MachineName = tse.MachineName,
                OrganizationUnitKey = tse.OrganizationUnitKey,
                PassedCount = tse.PassedCount,
                FailedCount = tse.FailedCount,
                InconclusiveCount = tse.InconclusiveCount,
                Project = tse.Project,
                ReportingProject = tse.ReportingProject,
                RobotMachineName = tse.RobotMachineName,
                RobotName = tse.RobotName,
                StartTime = tse.StartTime,
                OriginalStartTime = tse.OriginalStartTime,
                Status = tse.Status,
                TestpageId = tse.TestpageId,
                TestSet = tse.TestSet,
                TestSetExecutionId = tse.TestSetExecutionId,
                TestSetExecutionLink = tse.TestSetExecutionLink,
                TestSetExecutionNo = tse.TestSetExecutionNo,
                TestSetId = tse.TestSetId,
                TotalCount = tse.TotalCount,
                HourStartTime = tse.HourStartTime,
                HourOfDay = tse.HourOfDay,
                WeekOfYear = tse.WeekOfYear,
                MonthOfYear = tse.MonthOfYear,
                Metrics = tse
                    .TestCaseLogs
                    .Where(tcl => tcl.ReportingState == ReportingState.Reportable &&
                                  (tcl.AttachmentPresence != AttachmentPresenceEnum.Deleted &&
                                  tcl.AttachmentPresence != AttachmentPresenceEnum.Invalid))
                    .SelectMany(tcl => tcl.Metrics)
            }).FirstOrDefaultAsync(cancellationToken: CancellationToken);

        // A null row means no execution with this id, so the method falls through and returns
        // null.
        if (testExecutionWithStatsEntity != null)
        {
            TestSetEntity testSetEntity;

            // get the idexes from the bindings
            if (testExecutionWithStatsEntity.TestSetExecutionId != null && 
                testExecutionWithStatsEntity.TestSetExecutionId.TryGetValue("testSetId", out string testSetId)
                && testExecutionWithStatsEntity.TestSetExecutionId.TryGetValue("testSetType", out string testSetType))
            {
                // Enum.Parse throws if the stored text names no TestSetTypeEnum member; matching
                // is case-sensitive.
                var testSetTypeEnum = System.Enum.Parse<TestSetTypeEnum>(testSetType);

                // The set must match both id and type and must not be a draft or have a Deleted or
                // Invalid attachment. A testSetId that is not a valid GUID makes the Guid
                // constructor throw.
                testSetEntity = await GetQueryable<TestSetEntity>()
                    .Where(tset => tset.Id == new Guid(testSetId)
                        && tset.TestSetType == testSetTypeEnum
                        && tset.State != TestSetState.Draft
                        && tset.AttachmentPresence != AttachmentPresenceEnum.Deleted
                        && tset.AttachmentPresence != AttachmentPresenceEnum.Invalid)
                    .FirstOrDefaultAsync(cancellationToken: CancellationToken);

                if (testSetEntity != null)
                {
                    // The view's TestSet is replaced with the stored set's current key, name,
                    // state, versions and types.
                    testExecutionWithStatsEntity.TestSet = new TestSetLog()
                    {
                        Key = testSetEntity.Key,
                        Name = testSetEntity.Name,
                        State = testSetEntity.State,
                        Version = testSetEntity.Version,
                        PackageVersion = testSetEntity.PackageVersion,
                        ExecutionPackageVersion = testSetEntity.ExecutionPackageVersion,
                        ExecutionType = testSetEntity.ExecutionType,
                        TestSetType = testSetEntity.TestSetType
                    };
                }
                else
                {
                    // If no set passes the filter, the whole result is null, the same value
                    // returned for an unknown execution id.
                    return null;
                }
            }

            // When either key is absent from TestSetExecutionId, the TestSet copied from the view
            // is mapped as it stands.
            TestExecutionWithStatsDto dtoResult = _mapper.Map<TestExecutionWithStatsDto>(testExecutionWithStatsEntity);
            return dtoResult;
        }

        return null;
    }
}
