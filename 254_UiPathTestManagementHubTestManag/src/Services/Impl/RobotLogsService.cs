/*
 * Stores, reads and deletes robot log rows that belong to a test case log. Bulk creation stamps
 * every incoming command with the batch's test case log id and correlation id. Inside a
 * transaction unit of work, it then maps each command to an entity with the tenant id set, runs
 * before-create hooks, adds and saves all entities in one call, and runs after-create hooks. Reads
 * project the matching rows to DTOs. Deletes load the matching rows first, then remove them inside
 * a retried transaction.
 */
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork(true, null)]
public class RobotLogsService : BaseEntityWithIdService<TestManagementDbContext, RobotLogsEntity, RobotLogsDto>, IRobotLogsService
{
    public RobotLogsService(
        IDbContextProvider<TestManagementDbContext> dbContextProvider,
        IServiceUtilities<RobotLogsService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    public async Task BulkCreateAsync(CreateRobotLogsFromStudio createRobotLogsFromStudio)
    {
        // The input is materialized once, so the ids set in the loop stay on the same objects that
        // are later mapped.
        var robotLogs = createRobotLogsFromStudio.RobotLogs.ToList();
        // Empty input returns before any unit of work is opened.
        if (!robotLogs.Any())
            return;

        foreach (var robotLog in robotLogs)
        {
            // Per-item values are overwritten with the batch-level ids.
            robotLog.TestCaseLogId = createRobotLogsFromStudio.TestCaseLogId;
            robotLog.CorrelationId = createRobotLogsFromStudio.CorrelationId;
        }

        var uow = CreateTransactionUow();
        try
        {
            await CreateAllAsync(robotLogs);
            // Completion is reached only if creation did not throw; otherwise the unit of work is
            // disposed without being completed.
            await uow.CompleteAsync(CancellationToken);
        }
        finally
        {
            uow?.Dispose();
        }
    }

    public async Task<IEnumerable<RobotLogsDto>> GetRobotLogsByTestCaseLogIdAsync(Guid testCaseLogId)
    {
        var robotLogs = GetQueryable()
            .Where(e => e.TestCaseLogId == testCaseLogId)
            .Distinct();

        return await _mapper.ProjectTo<RobotLogsDto>(robotLogs).ToListAsync(CancellationToken);
    }

    public async Task BulkDeleteByTestCaseLogIdsAsync(IEnumerable<Guid> testCaseLogIds)
    {
        var dbContext = GetDbContext();
        // The rows are loaded once, outside the retry, and the same tracked entities are reused by
        // every attempt.
        var robotLogs = await GetQueryable()
            .Where(rl => testCaseLogIds.Contains(rl.TestCaseLogId))
            .ToArrayAsync();

        if (!robotLogs.Any())
            return;

        // ShouldRetry decides which exceptions lead to another attempt, and each attempt opens and
        // disposes its own unit of work.
        await Retry.IfThrowsAsync(async () =>
        {
            var uow = CreateTransactionUow();
            try
            {
                _logger.LogDebug("Bulk deleting robot logs: {Ids}", robotLogs.Select(rl => rl.Id));
                dbContext.RemoveRange(robotLogs);
                await dbContext.SaveChangesAsync(CancellationToken);
                await uow.CompleteAsync(CancellationToken);
            }
            finally
            {
                uow?.Dispose();
            }
        }, _serviceUtilities.Logger, ShouldRetry);
    }

    private async Task CreateAllAsync(IEnumerable<CreateRobotLogFromStudio> bulkCreate)
    {
        var commandAndEntityList = bulkCreate.Select(command =>
        {
            var entity = _mapper.Map(command, new RobotLogsEntity());
            // The tenant id comes from the current operation context, not from the command.
            entity.WithTenantId(_operationContextAccessor);
            return (command: command, entity);
        }).ToList();
        await CreateAllAsyncInternal(commandAndEntityList);
    }

    private async Task CreateAllAsyncInternal(IEnumerable<(CreateRobotLogFromStudio command, RobotLogsEntity entity)> commandAndEntityList)
    {
        // All before-create hooks run concurrently before any entity is added to the context.
        await Task.WhenAll(commandAndEntityList.Select(elem => OnBeforeCreate(elem.entity, elem.command)));

        var dbContext = GetDbContext();
        _logger.LogDebug("Creating entities { RobotLogsEntityName } from { CommandAndEntityList }", typeof(RobotLogsEntity).Name, commandAndEntityList);
        dbContext.Set<RobotLogsEntity>().AddRange(commandAndEntityList.Select(elem => elem.entity));
        await dbContext.SaveChangesAsync(CancellationToken);

        // After-create hooks run only once the single SaveChangesAsync call has succeeded.
        await Task.WhenAll(commandAndEntityList.Select(elem => OnAfterCreate(elem.entity, elem.command)));
    }
}
