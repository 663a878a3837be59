/*
 * Holds a snapshot of maintenance mode: an application-wide flag plus a set of tenant keys under
 * maintenance. The extension method answers whether a given tenant is affected.
 */
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

public class MaintenanceModeState
{
    public MaintenanceModeState(bool isAppLevelMaintenanceEnabled = false,
        IEnumerable<Guid> maintenanceActiveTenantKeys = null)
    {
        IsAppLevelMaintenanceEnabled = isAppLevelMaintenanceEnabled;
        // Copies the keys into a new set, so duplicates collapse, and a null argument gives an
        // empty set rather than null.
        MaintenanceActiveTenantKeys = maintenanceActiveTenantKeys != null ? new HashSet<Guid>(maintenanceActiveTenantKeys) : new HashSet<Guid>();
    }

    public bool IsAppLevelMaintenanceEnabled { get; }

    public HashSet<Guid> MaintenanceActiveTenantKeys { get; }

    public static MaintenanceModeState None { get; } = new MaintenanceModeState();
}

public static class MaintenanceModeStateExtensions
{
    /// <summary>
    /// A null state means no maintenance. The app-wide flag covers every tenant, including a null
    /// tenant id, while the tenant set only matches an id that is present.
    /// </summary>
    public static bool IsInMaintenanceMode(this MaintenanceModeState maintenanceMode, Guid? tenantId)
        => maintenanceMode != null && (maintenanceMode.IsAppLevelMaintenanceEnabled || (tenantId.HasValue && maintenanceMode.MaintenanceActiveTenantKeys.Contains(tenantId.Value)));
}
