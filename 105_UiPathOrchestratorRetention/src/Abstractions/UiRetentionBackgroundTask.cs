using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.Orchestrator.Retention.Abstractions;

/// <summary>
/// A retention background task, kept apart from the other background tasks.
/// </summary>
public class UiRetentionBackgroundTask : BackgroundTaskInfo<int?, long?>
{
}
