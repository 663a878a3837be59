/*
 * Marks a scheduler background task for the qTest connector, with nullable Guid type arguments.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
namespace UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;

public class QtestBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
{
}
