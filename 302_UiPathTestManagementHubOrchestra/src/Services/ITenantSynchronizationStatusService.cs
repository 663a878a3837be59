/*
 * Contract for a tenant's synchronization status. It includes a marker test set execution id that
 * records how far synchronization has progressed within a batch execution.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services;

public interface ITenantSynchronizationStatusService
{
    Task<TenantSynchronizationStatusDto> GetSynchronizationStatus();
    Task<long> GetMarkerTestSetExecutionId();
    Task<TenantSynchronizationStatusDto> DefineInitialSynchronizationStatus(CreateSynchronizationStatus createSynchronizationStatus);
    Task InvalidateTenantSynchronizationStatus(Guid batchExecutionKey);
    /// <summary>
    /// Moves the marker from the given id to the next one within a batch. The bool result tells the
    /// caller whether the move was applied.
    /// </summary>
    Task<bool> UpdateMarkerTestSetExecutionWithinBatch(long markerTestSetExecutionId, Guid batchExecutionKey, long nextMarkerTestSetExecutionId);
    Task<TenantSynchronizationStatusDto> UpdateSynchronizationStatus(UpdateSynchronizationStatus updateSynchronizationStatus);
}
