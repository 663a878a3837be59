using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class MaintenanceEnd : CommandBase
{
    public Guid TenantId { get; set; }

    public DateTime? EndedAt { get; set; }

    /// <summary>
    /// State is always None (maintenance over), and EndedAt is null when no time is given.
    /// </summary>
    public MaintenanceState State => MaintenanceState.None;
}
