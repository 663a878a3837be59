/*
 * Marks this connector's scheduler background tasks, with nullable Guid as both generic arguments.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.XRay.Connector.BackgroundTasks
{
    public class XRayBackgroundTask : BackgroundTaskInfo<Guid?, Guid?> { }
}
