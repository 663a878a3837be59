using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;

/// <summary>
/// Task info typed by nullable Guid arguments.
/// </summary>
public class RedmineBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
{
}
