using System;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.BackgroundJobs.Process
{
    /// <summary>
    /// What a scheduled stop of a job carries in its job data.
    /// </summary>
    [Serializable]
    public class StopProcessJobArgs
    {
        public long ScheduleId { get; set; }

        public Guid ExecutionKey { get; set; }

        public Guid JobKey { get; set; }

        public StopStrategy Strategy { get; set; }
    }
}
