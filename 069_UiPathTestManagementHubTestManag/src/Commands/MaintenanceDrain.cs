using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class MaintenanceDrain : CommandBase
{
    public Guid TenantId { get; set; }

    public DateTime? DrainedAt { get; set; }

    /// <summary>
    /// State is computed and fixed to Draining, so it cannot be set from the payload.
    /// </summary>
    public MaintenanceState State => MaintenanceState.Draining;
}
