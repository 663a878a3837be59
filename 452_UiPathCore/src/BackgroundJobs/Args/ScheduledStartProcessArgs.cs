/*
 * Serializable background-job argument that carries only the id of a schedule.
 */
using System;

namespace UiPath.Core.BackgroundJobs.Args
{
    [Serializable]
    public class ScheduledStartProcessArgs
    {
        public long ScheduleId { get; set; }
    }
}
