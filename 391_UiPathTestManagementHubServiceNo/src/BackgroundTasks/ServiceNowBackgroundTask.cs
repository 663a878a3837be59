/*
 * Task descriptor the defect handler receives; both BackgroundTaskInfo type arguments are nullable
 * Guids.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;

public class ServiceNowBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
{
}
