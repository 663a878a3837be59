/*
 * Stores and deletes the records that link a Test Manager execution to a connection, keyed by the
 * connection id and the execution id together. Inherited base-service helpers handle creation,
 * lookup and mapping to DTOs, and lookups by key go through the composite key's own predicate. The
 * two delete methods load the matching rows and pass them to one shared helper that removes them
 * and saves. The class attribute runs the operations inside a transactional unit of work.
 */
#region

using System.Linq.Expressions;

using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Persistence;

using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Domain;
using UiPath.TestManagementHub.Common.UnitOfWork;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.WebApiCommon.Service;

#endregion Using Directives

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl;

[UnitOfWork(isTransactional: true)]
public class ServiceNowTestExecutionService : BaseEntityService<
    ServiceNowConnectorDbContext, ServiceNowTestExecutionEntity, ServiceNowTestExecutionDto,
    ServiceNowTesExecutionKey>, IServiceNowTestExecutionService
{
    public ServiceNowTestExecutionService(
        IDbContextProvider<ServiceNowConnectorDbContext> dbContextProvider,
        IServiceUtilities<ServiceNowTestExecutionService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
    }

    /// <summary>
    /// The composite key builds its own filter expression, which the base class uses for lookups by
    /// id, such as the one in GetByTmTestExecutionIdForConnectionAsync.
    /// </summary>
    protected override Expression<Func<ServiceNowTestExecutionEntity, bool>>
        GetEntityIdPredicate(ServiceNowTesExecutionKey id) => id.GetLogicPredicate();

    /// <summary>
    /// The entity is created through the base helper, and the stored entity comes back mapped to a
    /// DTO.
    /// </summary>
    public async Task<ServiceNowTestExecutionDto> CreateAsync(CreateTestExecution createTestExecution) =>
        MapToDto(await CreateEntityAsync(createTestExecution));

    public async Task DeleteByConnectionIdAsync(Guid connectionId)
    {
        _logger.LogInformation($"DeleteByConnectionIdAsync {connectionId}");

        // This matches every record of the connection, whatever its execution id, and goes through
        // the base queryable.
        var entitiesToDelete =
            await
                GetQueryable()
                    .Where(x => x.ConnectionId == connectionId)
                    .ToListAsync(_operationContextAccessor.CancellationToken);

        await DoDeleteAsync(entitiesToDelete);
    }

    public async Task DeleteByConnectionIdAndExecutionIdAsync(Guid connectionId, Guid tmTestExecutionId)
    {
        _logger.LogInformation($"DeleteByConnectionIdAndExecutionIdAsync {connectionId};{tmTestExecutionId}");

        // This narrows the match to one connection and execution pair by querying the context's
        // TestExecutions set directly.
        var entitiesToDelete =
            await
                GetDbContext()
                    .TestExecutions
                    .Where(x => x.ConnectionId == connectionId && x.TmTestExecutionId == tmTestExecutionId)
                    .ToListAsync(_operationContextAccessor.CancellationToken);

        await DoDeleteAsync(entitiesToDelete);
    }
    
    /// <summary>
    /// Null while the execution has no ServiceNow suite on this connection; the DTO is a copy, so
    /// edits to it are not saved.
    /// </summary>
    public async Task<ServiceNowTestExecutionDto?> GetByTmTestExecutionIdForConnectionAsync(Guid connectionId, Guid tmTestExecutionId)
        => await GetEntityAsDtoByIdAsync(new ServiceNowTesExecutionKey(connectionId, tmTestExecutionId), throwNotFound: false);

    private async Task DoDeleteAsync(List<ServiceNowTestExecutionEntity> entitiesToDelete)
    {
        // With nothing matched, the method returns before touching the context, so no empty
        // SaveChanges is issued.
        if (!entitiesToDelete.Any())
            return;
        
        var dbContext = GetDbContext();
        
        dbContext.TestExecutions.RemoveRange(entitiesToDelete);

        // The removal is only tracked until this call, which uses the operation's cancellation
        // token just as the loading queries do.
        await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);
    }
}
