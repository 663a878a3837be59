/*
 * Closes the generic task info over nullable Guid for both parameters.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public class BackgroundTaskInfo : BackgroundTaskInfo<Guid?, Guid?>
    {
    }
}
