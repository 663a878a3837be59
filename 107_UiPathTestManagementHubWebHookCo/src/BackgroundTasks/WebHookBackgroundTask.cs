/*
 * Background-task type whose two generic arguments are nullable Guids; the defect handler's task
 * service is typed on it.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks
{
    public class WebHookBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
    {
    }
}
