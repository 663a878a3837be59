/*
 * Immutable snapshot of maintenance mode. It records an application-wide flag and optionally a set
 * of tenant keys in maintenance, and answers whether a given task or the app-level mode should
 * change.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core
{
    public class MaintenanceModeState
    {
        public MaintenanceModeState(
            bool isAppLevelMaintenanceEnabled = false,
            IEnumerable<KeyValue> maintenanceActiveTenantKeys = null)
        {
            IsAppLevelMaintenanceEnabled = isAppLevelMaintenanceEnabled;
            // The keys are copied into a HashSet for lookups. Null means no tenant is in
            // maintenance.
            MaintenanceActiveTenantKeys = maintenanceActiveTenantKeys != null
                ? new HashSet<KeyValue>(maintenanceActiveTenantKeys)
                : null;
        }

        public bool IsAppLevelMaintenanceEnabled { get; }

        public HashSet<KeyValue> MaintenanceActiveTenantKeys { get; }

        /// <summary>
        /// App-level maintenance covers every task. Otherwise a task without a tenant key is never
        /// in maintenance, and one with a key is only when the set holds that key.
        /// </summary>
        public bool IsInMaintenance(IBackgroundTaskRuntimeInfo backgroundTask)
        {
            return IsAppLevelMaintenanceEnabled
                ? true
                : backgroundTask.TenantKey != null
                    ? MaintenanceActiveTenantKeys?.Contains(backgroundTask.TenantKey) ?? false
                    : false;
        }

        /// <summary>
        /// These compare the desired flag in this snapshot with whether app-level maintenance is
        /// currently active. The first is true only when it is wanted but not active, the second
        /// only when it is active but no longer wanted.
        /// </summary>
        public bool ShouldStartAppLevelMaintenance(bool appLevelMaintenanceModeActive) =>
            IsAppLevelMaintenanceEnabled && !appLevelMaintenanceModeActive;

        public bool ShouldCompleteAppLevelMaintenance(bool appLevelMaintenanceModeActive) =>
            !IsAppLevelMaintenanceEnabled && appLevelMaintenanceModeActive;
    }
}
