/*
 * Task type for the queue that carries Redmine defect creation work, typed by two nullable Guids.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;

public class RedmineBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
{
}
