/*
 * Keeps one reconciliation record per tenant and uses it to decide which test set executions fall
 * inside it. A record starts from a maintenance-ending message with no boundary set. The first
 * test set execution created afterwards fills in that boundary. Until the record is deleted,
 * executions with a lower id count as covered. Writes from racing services are checked through a
 * Version value, and the finish and boundary methods retry by calling themselves again when a
 * concurrency conflict is thrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Persistence;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl
{
    [UnitOfWork]
    public class ReconciliationService :
        BaseEntityWithIdService<OrchestratorDbContext, ReconciliationEntity, ReconciliationDto>,
        IReconciliationService
    {
        public ReconciliationService(
            IDbContextProvider<OrchestratorDbContext> dbContextProvider,
            IServiceUtilities<ReconciliationService> serviceUtilities)
            : base(dbContextProvider, serviceUtilities) { }
        
        /// <summary>
        /// Creates the tenant's record with both boundary fields null and Initialized false, so
        /// GetEmptyReconciliationEntityForTenant can find it, and returns the new record's id.
        /// </summary>
        public async Task<Guid> StartReconciliationForTenant(MaintenanceEnding maintenanceEnding)
        {
            var reconciliation = await CreateEntityAsync(new StartReconciliationCommand
            {
                TestSetExecutionId = null,
                BatchExecutionKey = null,
                Initialized = false,
                TenantId = maintenanceEnding.TenantId,
                MaintenanceStart = maintenanceEnding.MaintenanceStart,
            });
            return reconciliation.Id;
        }

        public async Task FinishReconciliation(Guid id)
        {
            try
            {
                // No command is passed, so OnBeforeDelete leaves the loaded Version alone. A
                // conflict is handled by calling this method again, with no limit on the number of
                // attempts.
                await DeleteEntityAsync(null, id, false);
            }
            catch (DbUpdateConcurrencyException)
            {
                //there may be a race condition when we finish reconciliation due to a race condition
                //between the execution and test association service - just retry
                await FinishReconciliation(id);
            }

        }

        public async Task FinishReconciliation(ReconciliationDto reconciliation)
        {
            // Passing the caller's Version makes the delete check against the record as the caller
            // read it. This overload has no catch, so a conflict goes back to the caller.
            await DeleteEntityAsync(new VersionedEntityCommand { Version = reconciliation.Version }, reconciliation.Id, false);
        }

        public async Task FinishReconciliationForTenant(Guid tenantId)
        {
            try
            {
                // When the tenant has no record, nothing is deleted and the call ends quietly.
                var activeReconciliation = await GetReconciliationEntityForTenant(tenantId);
                if(activeReconciliation != null)
                {
                    await DeleteEntityAsync(null, activeReconciliation.Id, false);
                }
            }
            catch (DbUpdateConcurrencyException)
            {
                //there may be a race condition when we finish reconciliation due to a race condition
                //between the execution and test association service - just retry
                await FinishReconciliationForTenant(tenantId);
            }

        }

        public async Task<ReconciliationDto> GetReconciliation(Guid id)
        {
            var entity = await FindEntityByIdAsync(id, false);
            return MapToDto(entity);
        }

        public async Task<ReconciliationDto> SetReconciliationInitialized(Guid id)
        {
            var entity = await UpdateEntityAsync(new UpdateReconciliationInitialized(DateTime.UtcNow), id, true);
            return MapToDto(entity);
        }

        public async Task SetReconciliationBoundary(TestSetExecutionCreated message)
        {
            try
            {
                //there should only be one reconciliation at a time
                var tenantId = _serviceUtilities.OperationContextAccessor.OperationContext.TenantKey!.Value;
                // Only a record with neither boundary field set matches. So the first
                // TestSetExecutionCreated after a start sets the boundary, and later messages find
                // no empty record and change nothing.
                var emptyReconciliation = await GetEmptyReconciliationEntityForTenant(tenantId);
                if(emptyReconciliation != null)
                {
                    // The Version read just above goes into the command, so a write that lands in
                    // between raises a conflict. The retry then reads the record again.
                    await UpdateEntityAsync(
                        new UpdateReconciliationBorder(
                            message.TestSetExecutionId,
                            message.BatchExecutionKey,
                            emptyReconciliation.Version
                            ),
                        emptyReconciliation.Id,
                        false);
                }
            }
            catch (DbUpdateConcurrencyException)
            {
                //there may be a race condition when we update the reconciliation due to a race condition
                //between the execution and test association service - just retry
                await SetReconciliationBoundary(message);
            }
        }

        public async Task<bool> CoveredByReconciliation(long testSetExecutionId)
        {
            var tenantId = _serviceUtilities.OperationContextAccessor.OperationContext.TenantKey!.Value;
            var reconciliation = await GetReconciliationEntityForTenant(tenantId);
            if(reconciliation == null)
            {
                return false;
            }
            else
            {
                // With no boundary yet, every execution is covered. With a boundary of 100,
                // execution 99 gives true and execution 100 gives false.
                return reconciliation.TestSetExecutionId == null || (testSetExecutionId < reconciliation.TestSetExecutionId);
            }
        }

        protected override Task OnBeforeDelete(ReconciliationEntity entity, ICommand command)
        {
            // Overwriting the original Version makes the delete compare against the version in the
            // command rather than the one just loaded. Commands with no Version keep the loaded
            // value.
            if (command is VersionedEntityCommand versionedEntityCommand && versionedEntityCommand.Version != null)
            {
                var dbContext = GetDbContext();

                dbContext.Entry(entity).OriginalValues["Version"] = versionedEntityCommand.Version;
            }

            return base.OnBeforeDelete(entity, command);
        }

        protected override Task OnBeforeUpdate(ReconciliationEntity entity, ICommand command)
        {
            // Works the same way as OnBeforeDelete, but for updates such as
            // UpdateReconciliationBorder, which carries the Version it read.
            if (command is VersionedEntityCommand versionedEntityCommand && versionedEntityCommand.Version != null)
            {
                var dbContext = GetDbContext();

                dbContext.Entry(entity).OriginalValues["Version"] = versionedEntityCommand.Version;
            }

            return base.OnBeforeUpdate(entity, command);
        }

        private async Task<ReconciliationEntity?> GetReconciliationEntityForTenant(Guid tenantId)
        {
            // SingleOrDefaultAsync returns null when the tenant has no record and throws when it
            // has more than one.
            return await GetQueryable()
                .Where(e => e.TenantId == tenantId)
                .SingleOrDefaultAsync();
        }

        private async Task<ReconciliationEntity?> GetEmptyReconciliationEntityForTenant(Guid tenantId)
        {
            return await GetQueryable()
                .Where(e => e.BatchExecutionKey == null && e.TestSetExecutionId == null && e.TenantId == tenantId)
                .SingleOrDefaultAsync();
        }
    }
}
