/*
 * Starts reconciliation for a tenant from a maintenance start time. An optional test set execution
 * id and batch key mark where to resume, and a flag records initialization.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class StartReconciliationCommand : CommandBase
{
    public Guid TenantId { get; set; }

    public DateTime MaintenanceStart { get; set; }

    public long? TestSetExecutionId { get; set; }

    public Guid? BatchExecutionKey { get; set; }

    public bool Initialized { get; set; }
}
