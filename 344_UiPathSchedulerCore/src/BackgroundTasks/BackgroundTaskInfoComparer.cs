/*
 * Orders tasks by priority, then scheduled time, then Id, so each tie falls through to the next
 * key.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public class BackgroundTaskInfoComparer : IComparer<IBackgroundTaskInfo>
    {
        public int Compare(IBackgroundTaskInfo x, IBackgroundTaskInfo y)
        {
            int res = x.Priority.CompareTo(y.Priority);
            if (res != 0)
                return res;

            res = x.ScheduledTime.CompareTo(y.ScheduledTime);
            if (res != 0)
                return res;

            // Id settles ties left by equal priority and scheduled time.
            return x.Id.CompareTo(y.Id);
        }
    }
}
