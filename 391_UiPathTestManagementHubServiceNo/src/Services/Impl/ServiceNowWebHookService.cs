/*
 * Handles ServiceNow webhook commands for one connector entity type. Each command's token is
 * resolved to a connection row, and the target entity is then found by its ServiceNow sys id
 * within that connection. Create, update and delete run inside a transactional unit of work. In
 * that order they save, publish a mapped event on the service bus, then complete, so an event is
 * only published after SaveChanges succeeded. A duplicate create falls back to the already stored
 * row. Removal by connection saves straight on the context, without a unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Domain;
using UiPath.TestManagementHub.ServiceNow.Connector.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl;

public abstract class ServiceNowWebHookService<TEntity, TDto>(
    IDbContextProvider<ServiceNowConnectorDbContext> dbContextProvider,
    IServiceUtilities serviceUtilities
) : BaseEntityWithIdService<ServiceNowConnectorDbContext, TEntity, TDto>(
    dbContextProvider,
    serviceUtilities
)
    where TEntity : ServiceNowBaseEntity, new()
{
    protected override string ErrorMessageNotFound => ErrorCodes.NotFound_ServiceNowEntity;

    public async Task UpdateTmEntityIdAsync(UpdateTmEntityId updateTmEntityId)
    {
        // Unlike the webhook paths, this updates by the command's own Id rather than by sys id and
        // connection.
        await UpdateEntityAsync(updateTmEntityId, updateTmEntityId.Id, true);
    }

    public async Task<TDto> CreateEntityAsync<TEntityCreated>(CreateEntity createEntity)
        where TEntityCreated : EventBase
    {
        _logger.LogInformation("CreateEntity - Entity: {Entity}", createEntity);

        // An unknown token throws here, before any entity work or transaction starts.
        var connector = await GetConnectionEntityByTokenAsync(createEntity.Token);
        var sysId = createEntity.SysId;
        try
        {
            return await CreateEntityForConnectionAsync<TEntityCreated>(connector, createEntity);
        }
        catch (CustomDuplicateUniqueConstraintException e)
        {
            // A unique-constraint violation, for example the same create delivered twice, ends up
            // here. The row already stored for this sys id and connection is returned instead. No
            // second created event is published, because the inner method throws before
            // publishing.
            var entityWithSameSysId = await GetEntity(sysId, connector.Id);

            return _mapper.Map<TDto>(entityWithSameSysId);
        }
    }

    public async Task<TDto> UpdateEntityAsync<TEntityUpdated>(UpdateEntity updateEntity) where TEntityUpdated : EventBase
    {
        _logger.LogInformation("UpsertEntity - Entity: {Entity}", updateEntity.ToString());

        updateEntity.UseCommandContext(_operationContextAccessor);
        var sysId = updateEntity.SysId;

        var connector = await GetConnectionEntityByTokenAsync(updateEntity.Token);

        // Disposing the unit of work without reaching CompleteAsync, as on the early return below,
        // leaves the transaction uncommitted.
        using var uow = CreateTransactionUow();

        var existingEntity = await GetEntity(sysId, connector.Id);

        if (existingEntity == null)
        {
            // An update for a sys id never created under this connection returns default (null for
            // reference DTOs) and publishes nothing.
            return default;
        }

        _mapper.Map(updateEntity, existingEntity);
        await uow.SaveChangesAsync(CancellationToken);

        // ForeignReference is set on the command only after the save, so it feeds the event and
        // not the stored entity.
        updateEntity.ForeignReference = ServiceNowServiceHelper.CreateEntityUrl(connector.ServerUrl, updateEntity.SysClassName, updateEntity.SysId);

        // The event is filled in three passes: command fields, then entity fields, then connection
        // fields. Where members share a name, a later map overwrites an earlier one.
        var entityUpdated = _mapper.Map<TEntityUpdated>(updateEntity);
        _mapper.Map(existingEntity, entityUpdated);
        _mapper.Map(connector, entityUpdated);

        await _simpleServiceBus.Publish(entityUpdated);

        await uow.CompleteAsync(CancellationToken);

        return MapToDto(existingEntity);
    }

    public async Task DeleteEntityAsync<TEntityDeleted>(DeleteEntity deleteEntity) where TEntityDeleted : EventBase
    {
        _logger.LogInformation("DeleteEntityAsync - Entity: {Entity}", deleteEntity.ToString());

        deleteEntity.UseCommandContext(_operationContextAccessor);
        var sysId = deleteEntity.SysId;
        var connector = await GetConnectionEntityByTokenAsync(deleteEntity.Token);

        using var uow = CreateTransactionUow();

        var existingEntity = await GetEntity(sysId, connector.Id);

        // Deleting a missing entity is a no-op, though the unit of work is still completed.
        if (existingEntity != null)
        {
            var dbContext = GetDbContext();
            dbContext.Remove(existingEntity);
            await uow.SaveChangesAsync(_operationContextAccessor.CancellationToken);

            // The event is mapped from the removed entity's in-memory values, which remain
            // available after SaveChanges.
            var entityDeleted = _mapper.Map<TEntityDeleted>(existingEntity).UseEventContext(_operationContextAccessor);

            await _simpleServiceBus.Publish(entityDeleted);
        }

        await uow.CompleteAsync(CancellationToken);
    }

    public Task DeleteAsync(DeleteConnectorEntity deleteConnectorEntity)
    {
        return DeleteEntityAsync(deleteConnectorEntity, deleteConnectorEntity.Id, true);
    }

    /// <summary>
    ///     Delete entries by connection id.
    ///     Used when the source connection is removed.
    ///     Requires an external inclusion of the connection adapter
    ///     to notify the TM that the source entity was deleted by the connection removal.
    /// </summary>
    public async Task DeleteByConnectionIdAsync<TEntitiesDeleted>(Guid connectionId) where TEntitiesDeleted : EventBase
    {
        _logger.LogInformation("DeleteByConnectionIdAsync - ConnectionId: {ConnectionId}", connectionId);

        // Every entity of the connection is loaded, whatever its sys id.
        var entities = await GetEntitySet().Where(x => x.ConnectionId == connectionId).ToListAsync(_operationContextAccessor.CancellationToken);

        if (entities.Any())
        {
            var dbContext = GetDbContext();
            dbContext.RemoveRange(entities);
            // NOTE: Not using uow because it is called by the sync 'ManageConnectionAdapter' and so, no need to commit.
            await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);

            // The whole list is mapped into a single event rather than one event per entity.
            var entitiesDeleted = _mapper.Map<TEntitiesDeleted>(entities).UseEventContext(_operationContextAccessor);

            await _simpleServiceBus.Publish(entitiesDeleted);
        }
    }

    #region helpers

    protected Task<TEntity> GetEntity(string sysId, Guid connectionId)
    {
        // Sys id and connection id together identify an entity, so the same sys id may exist under
        // several connections.
        return GetEntitySet()
            .FirstOrDefaultAsync(x => x.SysId == sysId && x.ConnectionId == connectionId, _operationContextAccessor.CancellationToken);
    }

    private async Task<ServiceNowConnectionEntity> GetConnectionEntityByTokenAsync(string token)
    {
        var connector = await GetDbContext().Connections.FirstOrDefaultAsync(x => x.Token == token, _operationContextAccessor.CancellationToken);
        if (connector == null)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.EntityNotFound, ErrorCodes.NotFound_ConnectorConnection, new KeyValuePair<string, object>("value", token));
        }

        return connector;
    }

    private async Task<TDto> CreateEntityForConnectionAsync<TEntityCreated>(ServiceNowConnectionEntity connector, CreateEntity createEntity) where TEntityCreated : EventBase
    {
        // Connection and project ids always come from the resolved connection, overwriting any
        // values the command carried.
        createEntity.ConnectionId = connector.Id;
        createEntity.TmProjectId = connector.TmProjectId;
        createEntity.TmEntityId = Guid.Empty; // Delayed creation of TM entity in TestManagementService.Consumers.ServiceNowProcedureCreatedOrUpdatedEventHandler.HandleAsync

        createEntity.UseCommandContext(_operationContextAccessor);

        using var uow = CreateTransactionUow();

        TEntity entityCreated;

        try
        {
            entityCreated = await CreateEntityAsync(createEntity);
        }
        catch (CustomDuplicateUniqueConstraintException dupEx)
        {
            // trying to detach the tracked entity that was in the transaction and that couldn't be committed
            GetDbContext().TryRemove(_mapper.Map<TEntity>(dupEx.DuplicateEntityDto));

            // Rethrown so the public CreateEntityAsync can catch it and return the existing row.
            throw;
        }

        createEntity.ForeignReference = ServiceNowServiceHelper.CreateEntityUrl(connector.ServerUrl, createEntity.SysClassName, createEntity.SysId);

        // The event takes command fields first, then the created entity's fields, such as its
        // generated id, over them.
        var entityCreatedEvent = _mapper.Map<TEntityCreated>(createEntity);
        _mapper.Map(entityCreated, entityCreatedEvent);

        await _simpleServiceBus.Publish(entityCreatedEvent);

        await uow.CompleteAsync(CancellationToken);

        // The DTO is mapped from the created entity, not from the command.
        return MapToDto(entityCreated);
    }

    #endregion
}
