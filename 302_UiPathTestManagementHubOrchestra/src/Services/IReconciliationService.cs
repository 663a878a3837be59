/*
 * Contract for tenant reconciliation runs. A run is started when maintenance ends and bounded by
 * test set execution creation. It can be queried for whether an execution is covered, and finished
 * per run or per tenant.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Orchestrator.Services;

public interface IReconciliationService
{
    Task<bool> CoveredByReconciliation(long testSetExecutionId);
    Task<ReconciliationDto> SetReconciliationInitialized(Guid id);
    Task SetReconciliationBoundary(TestSetExecutionCreated message);
    Task<Guid> StartReconciliationForTenant(MaintenanceEnding maintenanceEnding);
    Task FinishReconciliation(ReconciliationDto reconciliation);
    /// <summary>
    /// Accepts just the id, while the overload above takes an already loaded reconciliation.
    /// </summary>
    Task FinishReconciliation(Guid id);
    Task FinishReconciliationForTenant(Guid tenantId);
    Task<ReconciliationDto> GetReconciliation(Guid id);
}
