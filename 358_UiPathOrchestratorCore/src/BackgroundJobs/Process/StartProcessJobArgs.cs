using System;
using System.Collections.Generic;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.BackgroundJobs.Process
{
    /// <summary>
    /// What a scheduled start of a process carries in its job data: the schedule it comes from,
    /// or the release with its start and stop strategies.
    /// </summary>
    [Serializable]
    public class StartProcessJobArgs
    {
        public long ScheduleId { get; set; }

        public Guid ReleaseKey { get; set; }

        public string StopInterval { get; set; }

        public StartStrategy Strategy { get; set; }

        public IEnumerable<long> RobotIds { get; set; }

        public int NoOfRobots { get; set; }

        public JobSource Source { get; set; }

        public StopStrategy StopStrategy { get; set; }
    }
}
