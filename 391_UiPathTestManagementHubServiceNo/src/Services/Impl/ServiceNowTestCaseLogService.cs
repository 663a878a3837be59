/*
 * Stores and removes local records of which Test Manager test case logs were pushed to ServiceNow
 * for a connection and execution. Creation goes through the base entity service with a hook that
 * replaces a null VariationId. GetSyncedAsync projects stored rows back to test case and variation
 * ids. The delete methods load matching rows and remove them in a single save.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Domain;
using UiPath.TestManagementHub.ServiceNow.Connector.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl;

[UnitOfWork]
public class ServiceNowTestCaseLogService : BaseEntityService<ServiceNowConnectorDbContext, ServiceNowTestCaseLogEntity, ServiceNowTestCaseLogDto, ServiceNowTestCaseLogKey>, IServiceNowTestCaseLogService
{
    public ServiceNowTestCaseLogService(
        IDbContextProvider<ServiceNowConnectorDbContext> dbContextProvider,
        IServiceUtilities<ServiceNowTestCaseLogService> serviceUtilities) : base(dbContextProvider, serviceUtilities)
    {

    }

    /// <summary>
    /// Lookup by key is delegated to the key's own predicate, so ServiceNowTestCaseLogKey defines
    /// which columns identify a row.
    /// </summary>
    protected override Expression<Func<ServiceNowTestCaseLogEntity, bool>> GetEntityIdPredicate(ServiceNowTestCaseLogKey id)
    {
        return id.GetLogicPredicate();
    }

    protected override Task OnBeforeCreate(ServiceNowTestCaseLogEntity entity, ICommand command)
    {
        // A null VariationId is stored as an empty string, so rows created through this service
        // never hold a null variation.
        entity.VariationId ??= string.Empty;
        return base.OnBeforeCreate(entity, command);
    }

    public async Task<ServiceNowTestCaseLogDto> CreateAsync(CreateTestCaseLog createTestCaseLog)
    {
        var entity = await base.CreateEntityAsync(createTestCaseLog);
        return base.MapToDto(entity);
    }

    public async Task DeleteByConnectionIdAsync(Guid connectionId)
    {
        _logger.LogInformation($"DeleteByConnectionIdAsync {connectionId}");

        // Rows are fetched into memory and then removed with one SaveChanges; the cancellation
        // token comes from the current operation context.
        List<ServiceNowTestCaseLogEntity> entitiesToDelete = await GetQueryable()
            .Where(x => x.ConnectionId == connectionId)
            .ToListAsync(_operationContextAccessor.CancellationToken);

        await DoDeleteAsync(entitiesToDelete);
    }

    public async Task DeleteByConnectionIdAndExecutionIdAsync(Guid connectionId, Guid tmTestExecutionId)
    {
        _logger.LogInformation($"DeleteByConnectionIdAndExecutionIdAsync {connectionId};{tmTestExecutionId}");

        List<ServiceNowTestCaseLogEntity> entitiesToDelete = await GetQueryable()
            .Where(x => x.ConnectionId == connectionId && x.TmTestExecutionId == tmTestExecutionId)
            .ToListAsync(_operationContextAccessor.CancellationToken);

        await DoDeleteAsync(entitiesToDelete);
    }
    public async Task<IEnumerable<TestCaseLogDto>> GetSyncedAsync(Guid connectionId, Guid testExecutionId)
    {
        // The query runs once; each row yields a DTO with only TestCaseId and VariationId set, and
        // all other fields keep their defaults.
        var logs = GetQueryable()
            .Where(log => log.ConnectionId == connectionId && log.TmTestExecutionId == testExecutionId)
            .Select(tcl => new TestCaseLogDto
            {
                TestCaseId = tcl.TmTestCaseId,
                VariationId = tcl.VariationId
            });

        return await logs.ToListAsync(_operationContextAccessor.CancellationToken);
    }

    private async Task DoDeleteAsync(List<ServiceNowTestCaseLogEntity> entitiesToDelete)
    {
        // An empty list returns without getting the context or saving, so deleting for a
        // connection with no rows costs only the select query.
        if (!entitiesToDelete.Any())
        {
            return;
        }

        ServiceNowConnectorDbContext dbContext = base.GetDbContext();
        dbContext.TestCaseLogs.RemoveRange(entitiesToDelete);
        await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);
    }
}
