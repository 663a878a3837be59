/*
 * Stores the qTest-side records of test executions, keyed by a connection id plus a Test Manager
 * execution id. Creation and lookup by key go through the base entity service, and the key is
 * turned into a query predicate by GetEntityIdPredicate. Both delete methods first load the
 * matching rows and then pass them to DoDeleteAsync, which removes them all in a single save.
 * Every query uses the cancellation token of the current operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Qtest.Connector.Persistence;

namespace UiPath.TestManagementHub.Qtest.Connector.Services.Impl;

[UnitOfWork]
public class QtestTestExecutionService : BaseEntityService<QtestConnectorDbContext, QtestTestExecutionEntity, QtestTestExecutionDto, QtestTestExecutionKey>, IQtestTestExecutionService
{
    public QtestTestExecutionService(IDbContextProvider<QtestConnectorDbContext> dbContextProvider, IServiceUtilities<QtestTestExecutionService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    /// <summary>
    /// The base service calls this when it looks up an entity by key, so it defines how a
    /// QtestTestExecutionKey matches a row.
    /// </summary>
    protected override Expression<Func<QtestTestExecutionEntity, bool>> GetEntityIdPredicate(QtestTestExecutionKey id) => id.GetLogicPredicate();

    public async Task<QtestTestExecutionDto> CreateAsync(CreateTestExecution createTestExecution)
    {
        // The base service creates the entity from the command, and the result is mapped to a DTO
        // before it is returned.
        return MapToDto(await CreateEntityAsync(createTestExecution));
    }

    public async Task DeleteByConnectionIdAsync(Guid connectionId)
    {
        // All executions of the connection are loaded, whatever their Test Manager execution id.
        var entitiesToDelete = await GetQueryable().Where(x => x.ConnectionId == connectionId).ToListAsync(_operationContextAccessor.CancellationToken);

        await DoDeleteAsync(entitiesToDelete);
    }

    public async Task DeleteByConnectionIdAndExecutionIdAsync(Guid connectionId, Guid tmTestExecutionId)
    {
        // This narrows the rows to one connection and one Test Manager execution id; it can still
        // match several rows, and all of them are deleted.
        var entitiesToDelete = await GetDbContext().TestExecutions
            .Where(x => x.ConnectionId == connectionId && x.TmTestExecutionId == tmTestExecutionId)
            .ToListAsync(_operationContextAccessor.CancellationToken);

        await DoDeleteAsync(entitiesToDelete);
    }

    public async Task<QtestTestExecutionDto> GetByConnectionIdAndTmTestExecutionIdAsync(Guid connectionId, Guid tmTestExecutionId)
    {
        // Builds the composite key from both ids, which the base service resolves through
        // GetEntityIdPredicate.
        return await GetEntityAsDtoByIdAsync(new(connectionId, tmTestExecutionId), false);
    }

    private async Task DoDeleteAsync(List<QtestTestExecutionEntity> entitiesToDelete)
    {
        // When nothing matches, the method returns early, so no save is made to the database.
        if (!entitiesToDelete.Any())
        {
            return;
        }

        var dbContext = GetDbContext();
        dbContext.TestExecutions.RemoveRange(entitiesToDelete);

        // All removals commit together in one SaveChangesAsync call.
        await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);
    }
}
