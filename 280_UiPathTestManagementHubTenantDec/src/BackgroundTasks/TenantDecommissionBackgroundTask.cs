namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks
{
    using UiPath.Scheduler.Core.BackgroundTasks;
    using UiPath.Scheduler.Core.BackgroundTasks.Model;

    /// <summary>
    /// Tenant decommission background task info.
    /// </summary>
    public class TenantDecommissionBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
    {
    }
}
