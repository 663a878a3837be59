using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

/// <summary>
/// Keeps track of various entities in the loop <seealso cref="IOrchestratorSynchronizationService.FetchDetailsOfExecutedTestsFromOrchestrator"/>.
/// This acts as a local cache.
/// </summary>
public class TenantOrchestratorExecutionSyncContext
{
    /// <summary>
    /// Tenant sync context
    /// </summary>
    public Dictionary<Guid, OrchestratorExecutionSyncContext> TenantSynchronizationContext { get; set; } = new();
}
