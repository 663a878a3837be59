/*
 * Stores, lists and deletes qTest test case log records, building on a generic entity service that
 * supplies querying, creation and DTO mapping. Single records are found through a predicate built
 * from their key, and new ones are created from a command and returned as DTOs. Listing and
 * deleting both filter by connection, optionally narrowed to one test execution. Both delete paths
 * load the matching rows first, then pass them to one private helper that removes and saves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

// ReSharper disable RedundantOverriddenMember

namespace UiPath.TestManagementHub.Qtest.Connector.Services.Impl;

[UnitOfWork(suppressLogging: true)]
public class QtestTestCaseLogService : BaseEntityService<QtestConnectorDbContext, QtestTestCaseLogEntity, QtestTestCaseLogDto, QtestTestCaseLogKey>,
    IQtestTestCaseLogService
{
    public QtestTestCaseLogService(
        IDbContextProvider<QtestConnectorDbContext> dbContextProvider,
        IServiceUtilities<QtestTestCaseLogService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    /// <summary>
    /// Lets the base service find a single record by turning the key into the filter expression its
    /// GetLogicPredicate returns.
    /// </summary>
    protected override Expression<Func<QtestTestCaseLogEntity, bool>> GetEntityIdPredicate(QtestTestCaseLogKey id)
    {
        return id.GetLogicPredicate();
    }

    protected override Task OnBeforeCreate(QtestTestCaseLogEntity entity, ICommand command)
    {
        // A null variation id becomes an empty string before the base hook runs, while an existing
        // value is kept.
        entity.VariationId ??= string.Empty;

        return base.OnBeforeCreate(entity, command);
    }

    public async Task<QtestTestCaseLogDto> CreateAsync(CreateTestCaseLog createTestCaseLog)
    {
        var entity = await CreateEntityAsync(createTestCaseLog);
        return MapToDto(entity);
    }

    public async Task DeleteByConnectionIdAsync(Guid connectionId)
    {
        // Rows are loaded first because RemoveRange takes entity instances, not a filter.
        var entitiesToDelete = await GetQueryable()
            .Where(x => x.ConnectionId == connectionId)
            .ToListAsync(_operationContextAccessor.CancellationToken);

        await DoDeleteAsync(entitiesToDelete);
    }


    public async Task DeleteByConnectionIdAndExecutionIdAsync(Guid connectionId, Guid tmTestExecutionId)
    {
        var entitiesToDelete = await GetQueryable()
            .Where(x => x.ConnectionId == connectionId && x.TmTestExecutionId == tmTestExecutionId)
            .ToListAsync(_operationContextAccessor.CancellationToken);

        await DoDeleteAsync(entitiesToDelete);
    }

    public async Task<IEnumerable<QtestTestCaseLogDto>> GetAllByConnectionIdAndTmTestExecutionIdAsync(
        Guid connectionId,
        Guid tmTestExecutionId)
    {
        var logs = GetQueryable()
            .Where(log => log.ConnectionId == connectionId && log.TmTestExecutionId == tmTestExecutionId);

        // The DTO mapping is projected into the query itself instead of being applied to loaded
        // entities.
        return await _mapper.ProjectTo<QtestTestCaseLogDto>(logs)
            .ToListAsync(_operationContextAccessor.CancellationToken);
    }

    private async Task DoDeleteAsync(List<QtestTestCaseLogEntity> entitiesToDelete)
    {
        // An empty match returns without touching the context, so a delete that matches nothing
        // never calls save.
        if (!entitiesToDelete.Any())
        {
            return;
        }
        
        var dbContext = GetDbContext();

        dbContext.TestCaseLogs.RemoveRange(entitiesToDelete);
        // Saves at once, so the removals are written within this call instead of left pending.
        await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);
    }
}
