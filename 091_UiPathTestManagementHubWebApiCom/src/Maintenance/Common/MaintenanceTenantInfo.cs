/*
 * Pairs a tenant key with its maintenance state.
 */
using System;

namespace UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

public class MaintenanceTenantInfo
{
    public Guid TenantId { get; set; }

    public MaintenanceState State { get; set; }
}
