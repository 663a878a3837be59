/*
 * Defines a background task type parameterized by two nullable Guid values, adding no behavior of
 * its own.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.Sap.Connector.BackgroundTasks
{
    public class SapBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
    {
        public SapBackgroundTask()
        {
        }
    }
}
