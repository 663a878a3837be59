/*
 * Closes BackgroundTaskInfo over two nullable Guid type arguments and adds no members.
 */
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

public class CoreBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
{
}
