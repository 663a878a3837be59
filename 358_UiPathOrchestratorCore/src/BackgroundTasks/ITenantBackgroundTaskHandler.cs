namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    /// <summary>
    /// A background task handler that runs for one tenant, so its tasks must name the tenant.
    /// </summary>
    public interface ITenantBackgroundTaskHandler
    {
    }
}
