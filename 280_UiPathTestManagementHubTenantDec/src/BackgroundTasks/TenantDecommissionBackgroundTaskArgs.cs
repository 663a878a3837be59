namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks
{
    using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;

    /// <summary>
    /// Represents the tenant decommission background task arguments.
    /// </summary>
    public sealed class TenantDecommissionBackgroundTaskArgs
    {
        /// <summary>
        /// Assigned null by default, so a task must set the job before it runs.
        /// </summary>
        public TenantDecommissionJobDto TenantDecommissionJob { get; set; } = null;
    }
}
