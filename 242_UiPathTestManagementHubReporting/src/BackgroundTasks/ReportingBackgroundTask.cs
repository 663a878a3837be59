/*
 * A scheduler background task whose two BackgroundTaskInfo type arguments are both nullable Guids.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;

public class ReportingBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
{
}
