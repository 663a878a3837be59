/*
 * Closes BackgroundTaskInfo over nullable Guid for both type arguments and adds no members.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;

public class AzureDevOpsBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
{
}
