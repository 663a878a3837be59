/*
 * Handles Azure DevOps webhook commands for one kind of connector record, which is keyed by an
 * Azure DevOps id within a connection. The record can be created, upserted or deleted, and the
 * connection is always resolved first from the command's token. After each database change is
 * saved, a typed event is published on the service bus. A duplicate unique-constraint error during
 * create becomes a read of the existing row. Upsert falls back to create when no row exists and
 * PushToTmId is set, and calls itself again if that create hits a duplicate.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using UiPath.TestManagementHub.AzureDevOps.Connector.Domain;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Persistence;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl
{
    public abstract class AzureDevOpsWebHookService<TEntity, TDto, TEntityCreated, TEntityUpdated> : BaseEntityWithIdService<AzureDevOpsConnectorDbContext, TEntity, TDto>
        where TEntity : AzureDevOpsBaseEntity, new()
        where TEntityCreated : EventBase
        where TEntityUpdated : EventBase
    {
        protected AzureDevOpsWebHookService(IDbContextProvider<AzureDevOpsConnectorDbContext> dbContextProvider, IServiceUtilities serviceUtilities)
            : base(dbContextProvider, serviceUtilities)
        { }

        protected override string ErrorMessageNotFound => ErrorCodes.NotFound_AzureDevOpsEntity;

        public Task UpdateTmEntityIdAsync(UpdateTmEntityId updateTmEntityId)
            => UpdateEntityAsync(updateTmEntityId, updateTmEntityId.Id);

        /// <summary>
        /// Resolving the connection first means an unknown token raises a NotFound error before
        /// anything is written.
        /// </summary>
        public async Task<TDto> CreateAdoEntityAsync(CreateAzureDevOpsEntity createAzureDevOpsEntity)
        {
            _logger.LogInformation($"CreateAzureDevOpsEntity {createAzureDevOpsEntity}");
            var connector = await GetAzureDevOpsConnectionEntityByTokenAsync(createAzureDevOpsEntity.Token);

            var azureDevOpsId = createAzureDevOpsEntity.AzureDevOpsId;

            try
            {
                // A duplicate on this create means a row with the same AzureDevOpsId and
                // connection already exists, so that row is read and returned instead of surfacing
                // the error.
                return await CreateAzureDevOpsEntityForConnectionAsync(connector, createAzureDevOpsEntity);
            }
            catch (CustomDuplicateUniqueConstraintException)
            {
                TEntity entity = await GetAzureDevOpsEntity(azureDevOpsId, connector.Id);
                return MapToDto(entity);
            }
        }

        private async Task<TDto> CreateAzureDevOpsEntityForConnectionAsync(AzureDevOpsConnectionEntity connector, CreateAzureDevOpsEntity createAzureDevOpsEntity)
        {
            // These three values replace whatever the caller sent: the connection and project come
            // from the resolved connection, and TmEntityId always starts as Guid.Empty.
            createAzureDevOpsEntity.ConnectionId = connector.Id;
            createAzureDevOpsEntity.TmProjectId = connector.TmProjectId;
            createAzureDevOpsEntity.TmEntityId = Guid.Empty;
            createAzureDevOpsEntity.UseCommandContext(_operationContextAccessor);

            try
            {
                var entity = await CreateEntityAsync(createAzureDevOpsEntity);
                return MapToDto(entity);
            }
            catch (CustomDuplicateUniqueConstraintException ex)
            {
                // The duplicate is removed from the context through TryRemove before rethrowing,
                // which leaves each caller free to decide how to handle the conflict.
                GetDbContext().TryRemove(_mapper.Map<TEntity>(ex.DuplicateEntityDto));
                throw;
            }
        }

        /// <summary>
        /// The cast assumes every create command reaching this hook is a CreateAzureDevOpsEntity.
        /// The event is mapped from the command first and then overlaid with the stored entity, so
        /// entity values win where both set a field.
        /// </summary>
        protected override async Task OnAfterCreate(TEntity entity, ICommand command)
        {
            var receivedEvent = (CreateAzureDevOpsEntity)command;
            var createdEvent = _mapper.Map<TEntityCreated>(receivedEvent);

            _mapper.Map(entity, createdEvent);

            await _simpleServiceBus.Publish(createdEvent);
        }

        public async Task<TDto> UpsertAdoEntityAsync(UpdateAzureDevOpsEntity updateAzureDevOpsEntity)
        {
            _logger.LogInformation($"UpsertAzureDevOpsEntity {updateAzureDevOpsEntity}");
            updateAzureDevOpsEntity.UseCommandContext(_operationContextAccessor);
            var azureDevOpsId = updateAzureDevOpsEntity.AzureDevOpsId;
            var connector = await GetAzureDevOpsConnectionEntityByTokenAsync(updateAzureDevOpsEntity.Token);

            // Lookup, save and publish run inside one unit of work. The event is published after
            // SaveChangesAsync but before CompleteAsync, so a publish failure leaves the unit
            // uncompleted.
            using (var uow = CreateTransactionUow())
            {
                var entity = await GetAzureDevOpsEntity(azureDevOpsId, connector.Id);

                if (entity is not null)
                {
                    _mapper.Map(updateAzureDevOpsEntity, entity);

                    await uow.SaveChangesAsync(CancellationToken);

                    // As with create, mapping order sets precedence: connection values overwrite
                    // entity values, which overwrite command values.
                    var updatedEvent = _mapper.Map<TEntityUpdated>(updateAzureDevOpsEntity);
                    _mapper.Map(entity, updatedEvent);
                    _mapper.Map(connector, updatedEvent);

                    await _simpleServiceBus.Publish(updatedEvent);

                    await uow.CompleteAsync(CancellationToken);

                    return _mapper.Map<TDto>(entity);
                }
            }

            // When no row exists and PushToTmId is null or empty, nothing is created and default
            // is returned, which is null for a reference DTO.
            if (string.IsNullOrEmpty(updateAzureDevOpsEntity.PushToTmId))
                return default;

            // The recursive call in the catch can only reach this create again if its lookup still
            // misses the row, so it normally ends in the update branch.
            try
            {
                // The update command is converted into a create command, and the create path then
                // fills in the connection, project and empty TmEntityId.
                var result = await CreateAzureDevOpsEntityForConnectionAsync(connector, _mapper.Map<CreateAzureDevOpsEntity>(updateAzureDevOpsEntity));
                return result;
            }
            catch (CustomDuplicateUniqueConstraintException)
            {
                // Do not remove created from database if conflict occurs, duplicate database entry
                // We are going to update that existing object
                var upsertResult = await UpsertAdoEntityAsync(updateAzureDevOpsEntity);
                return upsertResult;
            }
        }

        public async Task DeleteAzureDevOpsEntityAsync<TEntityDeleted>(DeleteAzureDevOpsEntity deleteAzureDevOpsEntity)
            where TEntityDeleted : EventBase
        {
            _logger.LogInformation($"DeleteAzureDevOpsEntityAsync {deleteAzureDevOpsEntity}");
            deleteAzureDevOpsEntity.UseCommandContext(_operationContextAccessor);
            var connector = await GetAzureDevOpsConnectionEntityByTokenAsync(deleteAzureDevOpsEntity.Token);

            var azureDevOpsId = deleteAzureDevOpsEntity.AzureDevOpsId;

            using (var uow = CreateTransactionUow())
            {
                var entity = await GetAzureDevOpsEntity(azureDevOpsId, connector.Id);

                // A missing row is not an error: no event is published, and the unit of work is
                // still completed.
                if (entity != null)
                {
                    var dbContext = GetDbContext();

                    dbContext.Remove(entity);

                    await uow.SaveChangesAsync(_operationContextAccessor.CancellationToken);

                    // The deleted event is mapped from the removed entity instance, whose property
                    // values are still readable after the save.
                    var deletedEvent = _mapper.Map<TEntityDeleted>(entity).UseEventContext(_operationContextAccessor);
                    await _simpleServiceBus.Publish(deletedEvent);
                }

                await uow.CompleteAsync(CancellationToken);
            }
        }

        /// <summary>
        /// This deletes by primary Id through the base service, not by AzureDevOpsId and token.
        /// </summary>
        public Task DeleteAsync(DeleteConnectorEntity deleteConnectorEntity)
            => DeleteEntityAsync(deleteConnectorEntity, deleteConnectorEntity.Id);

        public async Task DeleteByConnectionIdAsync<TEntitiesDeleted>(Guid connectionId)
            where TEntitiesDeleted : EventBase
        {
            _logger.LogInformation($"DeleteByConnectionIdAsync {connectionId}");

            // Every row of the connection is loaded, removed in one SaveChangesAsync outside a
            // unit of work, and reported in a single event mapped from the whole list. An empty
            // list saves and publishes nothing.
            var adoEntities = await GetEntitySet()
                .Where(x => x.ConnectionId == connectionId)
                .ToListAsync(_operationContextAccessor.CancellationToken);

            if (adoEntities.Any())
            {
                var dbContext = GetDbContext();
                dbContext.RemoveRange(adoEntities);

                await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);

                var deletedEvent = _mapper.Map<TEntitiesDeleted>(adoEntities)
                    .UseEventContext(_operationContextAccessor);
                await _simpleServiceBus.Publish(deletedEvent);
            }
        }

        /// <summary>
        /// Both keys are matched because the filter treats an AzureDevOpsId as unique only within a
        /// connection. Null is returned when nothing matches.
        /// </summary>
        protected Task<TEntity> GetAzureDevOpsEntity(string azureDevOpsId, Guid connectionId)
            => this.GetEntitySet().FirstOrDefaultAsync(x => x.AzureDevOpsId == azureDevOpsId && x.ConnectionId == connectionId, _operationContextAccessor.CancellationToken);

        /// <summary>
        /// Throws a NotFound CustomInvalidOperationException carrying the token under "value" when
        /// no connection has that token.
        /// </summary>
        private async Task<AzureDevOpsConnectionEntity> GetAzureDevOpsConnectionEntityByTokenAsync(string token)
        {
            var connector = await GetDbContext().Connections.FirstOrDefaultAsync(x => x.Token == token, _operationContextAccessor.CancellationToken);

            if (connector is null)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.NotFound, ErrorCodes.NotFound_ConnectorConnection, new KeyValuePair<string, object>("value", token));
            }

            return connector;
        }
    }
}
