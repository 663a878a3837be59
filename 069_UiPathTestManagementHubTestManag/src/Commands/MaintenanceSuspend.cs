using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class MaintenanceSuspend : CommandBase
{
    public Guid TenantId { get; set; }

    public DateTime? SuspendedAt { get; set; }

    /// <summary>
    /// State is always Suspended, whatever the payload holds.
    /// </summary>
    public MaintenanceState State => MaintenanceState.Suspended;
}
