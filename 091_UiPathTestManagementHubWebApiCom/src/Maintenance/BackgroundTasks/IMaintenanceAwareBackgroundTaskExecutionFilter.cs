using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.WebApiCommon.Maintenance.BackgroundTasks;

public interface IMaintenanceAwareBackgroundTaskExecutionFilter : IBackgroundTaskExecutionFilter
{
    /// <summary>
    /// Used to set contextual maintenance mode state, avoiding repeated queries to the cache.
    /// </summary>
    void SetMaintenanceState(MaintenanceModeState maintenanceModeState);
}
