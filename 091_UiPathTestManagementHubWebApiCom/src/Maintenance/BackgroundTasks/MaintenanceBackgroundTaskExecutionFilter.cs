/*
 * Background task execution filter driven by the latest maintenance state passed to
 * SetMaintenanceState. App-level maintenance disables the whole service. Tenants in maintenance
 * are reported as disabled, and a task whose tenant is in maintenance is released instead of
 * executed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using MaintenanceModeState = UiPath.TestManagementHub.WebApiCommon.Maintenance.Common.MaintenanceModeState;

namespace UiPath.TestManagementHub.WebApiCommon.Maintenance.BackgroundTasks;

public class MaintenanceBackgroundTaskExecutionFilter : IMaintenanceAwareBackgroundTaskExecutionFilter
{
    /// <summary>
    /// Starts as None, so every task runs until a state is set. The field is swapped as a whole
    /// reference and never locked.
    /// </summary>
    private MaintenanceModeState _state = MaintenanceModeState.None;

    public Task<bool> IsServiceEnabledAsync(BackgroundTaskServiceState serviceState)
    {
        return Task.FromResult(!_state.IsAppLevelMaintenanceEnabled);
    }
        
    public Task<IEnumerable<KeyValue>> GetTenantIdsDisabledForExecutionAsync(BackgroundTaskServiceState serviceState)
    {
        // Select is deferred, so the tenant keys are read from the state captured in this call
        // only when the caller enumerates them.
        return Task.FromResult(_state.MaintenanceActiveTenantKeys.Select(tenantKey => (KeyValue)tenantKey));
    }

    public Task<BackgroundTaskActionResult> CanExecuteTaskAsync(BackgroundTaskServiceState serviceState, IBackgroundTaskRuntimeInfo backgroundTask)
    {
        var result = BackgroundTaskActionResult.Execute;
            
        if (_state.IsInMaintenanceMode(backgroundTask.TenantKey))
        {
            // Release is returned instead of Execute; what the scheduler then does with the task
            // is up to the scheduler.
            result = BackgroundTaskActionResult.Release;
        }
        return Task.FromResult(result);
    }

    public void SetMaintenanceState(MaintenanceModeState maintenanceModeState)
    {
        _state = maintenanceModeState;
    }
}
