namespace UiPath.Orchestrator.Core.Settings
{
    /// <summary>
    /// Database session settings of background tasks.
    /// </summary>
    public class BackgroundTaskConfigOptions
    {
        public int BackgroundTaskLockTimeoutMs { get; set; }

        public int? BackgroundTaskDeadlockPriority { get; set; }
    }
}
