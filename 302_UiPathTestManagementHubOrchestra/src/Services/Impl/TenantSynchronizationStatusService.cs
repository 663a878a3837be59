/*
 * Keeps one synchronization status record per tenant. The record holds the first test set
 * execution id not yet fully synchronized (the marker), the batch execution key linked to it, and
 * an invalidation flag. Invalidating sets the marker to 0 and stores a batch key. The next
 * GetMarkerTestSetExecutionId call then resolves that key through the Orchestrator REST service,
 * writes the resolved id back and clears the flag. UpdateMarkerTestSetExecutionWithinBatch moves
 * the marker forward after a range of executions has been handled, and every update finds the
 * record by the tenant key of the current operation context.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using System.Linq.Expressions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl
{
    [UnitOfWork]
    public class TenantSynchronizationStatusService : BaseEntityService<OrchestratorDbContext,
        TenantSynchronizationStatusEntity, TenantSynchronizationStatusDto, Guid>,
        ITenantSynchronizationStatusService
    {
        private readonly ITestSetExecutionService _testSetExecutionService;
        private readonly IOrchestratorRestService _orchestratorRestService;

        public TenantSynchronizationStatusService(
            ITestSetExecutionService testSetExecutionService,
            IOrchestratorRestService orchestratorRestService,
            IDbContextProvider<OrchestratorDbContext> dbContextProvider,
            IServiceUtilities<TenantSynchronizationStatusService> serviceUtilities)
            : base(dbContextProvider, serviceUtilities)
        {
            _testSetExecutionService = testSetExecutionService;
            _orchestratorRestService = orchestratorRestService;
        }

        /// <summary>
        /// Returns the id from which synchronization should resume, and creates the record with
        /// marker 1 on first use. Example: the stored record is invalidated with batch key K and
        /// Orchestrator returns an execution with Id 42 for K, so 42 is stored, Invalidated is
        /// cleared and 42 is returned. If Orchestrator returns null, 1 is used instead.
        /// </summary>
        public async Task<long> GetMarkerTestSetExecutionId()
        {
            var tenantSyncStatus = await GetSynchronizationStatus();

            if (tenantSyncStatus != null)
            {
                long markerTestSetExecutionId = tenantSyncStatus.FirstSynchronizationIncompleteTestSetExecutionId;

                if (tenantSyncStatus.Invalidated)
                {
                    // With an empty batch key there is nothing to resolve, so the stored marker is
                    // kept, although the flag is still cleared below.
                    if (tenantSyncStatus.BatchExecutionKey != default)
                    {
                        var testSetExecution = await _orchestratorRestService.GetTestSetExecutionAsync(
                            tenantSyncStatus.BatchExecutionKey);

                        markerTestSetExecutionId = testSetExecution?.Id ?? 1;
                    }

                    var updateSynchronizationStatus = new UpdateSynchronizationStatus
                    {
                        FirstSynchronizationIncompleteTestSetExecutionId = markerTestSetExecutionId,
                        BatchExecutionKey = tenantSyncStatus.BatchExecutionKey,
                        Invalidated = false
                    };

                    // Persisting Invalidated = false lets later calls return the stored marker
                    // without another REST lookup.
                    await UpdateSynchronizationStatus(updateSynchronizationStatus);
                }

                return markerTestSetExecutionId;
            }

            // No record exists yet, so synchronization starts from execution id 1 with no batch.
            var createSyncStatus = new CreateSynchronizationStatus
            {
                BatchExecutionKey = default,
                FirstSynchronizationIncompleteTestSetExecutionId = 1
            };

            var initialSyncStatus = await DefineInitialSynchronizationStatus(createSyncStatus);

            return initialSyncStatus.FirstSynchronizationIncompleteTestSetExecutionId;
        }

        public async Task<TenantSynchronizationStatusDto> GetSynchronizationStatus()
        {
            var query = GetQueryable();
            // SingleOrDefaultAsync expects at most one row from the queryable and throws if it
            // yields several.
            var synchronizationStatus = await query.SingleOrDefaultAsync();

            return MapToDto(synchronizationStatus);
        }

        public async Task<TenantSynchronizationStatusDto> DefineInitialSynchronizationStatus(CreateSynchronizationStatus createSynchronizationStatus)
        {
            return MapToDto(await CreateEntityAsync(createSynchronizationStatus));
        }

        /// <summary>
        /// Creates the record if it is absent and overwrites it otherwise. Either way the marker
        /// becomes 0 and Invalidated becomes true, so GetMarkerTestSetExecutionId will derive the
        /// marker again from batchExecutionKey.
        /// </summary>
        public async Task InvalidateTenantSynchronizationStatus(Guid batchExecutionKey)
        {
            var existingSynchronizationStatus = await GetSynchronizationStatus();
            if (existingSynchronizationStatus == null)
            {
                await DefineInitialSynchronizationStatus(new CreateSynchronizationStatus()
                {
                    BatchExecutionKey = batchExecutionKey,
                    Invalidated = true,
                    FirstSynchronizationIncompleteTestSetExecutionId = 0 // it will be synced once the error status is resolved
                });
            }
            else
            {
                await UpdateSynchronizationStatus(new UpdateSynchronizationStatus
                {
                    BatchExecutionKey = batchExecutionKey,
                    Invalidated = true,
                    FirstSynchronizationIncompleteTestSetExecutionId = 0 // it will be synced once the error status is resolved
                });
            }
        }

        /// <summary>
        /// Asks the test set execution service for the first execution not fully synchronized
        /// between the two markers. If one is found, the marker moves to it and its batch key, and
        /// true is returned. Otherwise the marker moves just past the range: with markers 10 and 20
        /// and no incomplete execution, 21 is stored with batchExecutionKey and false is returned.
        /// </summary>
        public async Task<bool> UpdateMarkerTestSetExecutionWithinBatch(long markerTestSetExecutionId, Guid batchExecutionKey, long nextMarkerTestSetExecutionId)
        {
            var testExecution = await _testSetExecutionService.GetFirstSynchronizationIncompleteTestSetExecution(markerTestSetExecutionId, nextMarkerTestSetExecutionId);

            var updateSyncStatus = new UpdateSynchronizationStatus
            {
                FirstSynchronizationIncompleteTestSetExecutionId =
                    testExecution?.TestSetExecutionId ?? nextMarkerTestSetExecutionId + 1,
                BatchExecutionKey = testExecution?.BatchExecutionKey ?? batchExecutionKey
            };

            await UpdateSynchronizationStatus(updateSyncStatus);

            return testExecution != null;
        }

        public async Task<TenantSynchronizationStatusDto> UpdateSynchronizationStatus(UpdateSynchronizationStatus updateSynchronizationStatus)
        {
            // The tenant key is what GetEntityIdPredicate matches on, so an update without a
            // tenant in the operation context fails here with CustomInvalidOperationException.
            var tenantId = _serviceUtilities.OperationContextAccessor.OperationContext.TenantKey
                           ?? throw new CustomInvalidOperationException(ApplicationErrorCode.ServiceProcessingException,
                               ErrorCodes.OperationContextExtensions_WithTenantId_No_TenantId_in_the_current_context);

            return MapToDto(await UpdateEntityAsync(updateSynchronizationStatus, tenantId));
        }

        /// <summary>
        /// Records are identified by TenantId, so the Guid passed to the base entity operations is
        /// a tenant key.
        /// </summary>
        protected override Expression<Func<TenantSynchronizationStatusEntity, bool>> GetEntityIdPredicate(Guid id) =>
            entity => entity.TenantId == id;
    }
}
