/*
 * Declares a background task type whose two generic arguments are both nullable Guids.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks
{
    public class AISolutionsBackgroundTask : BackgroundTaskInfo<Guid?, Guid?> { }
}
