/*
 * Declares the Jira connector's background task info type, with both type arguments set to
 * nullable Guid.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;

public class JiraBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
{
}
