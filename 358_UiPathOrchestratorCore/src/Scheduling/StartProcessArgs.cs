using System.Collections.Generic;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Scheduling
{
    /// <summary>
    /// A request to start a process: the release, on which robots and how many jobs.
    /// </summary>
    public class StartProcessArgs
    {
        public UiRelease Release { get; set; }

        public StartStrategy Strategy { get; set; }

        public IEnumerable<long> RobotIds { get; set; }

        public int JobsCount { get; set; }

        public JobSource Source { get; set; }

        /// <summary>
        /// The strategy of a schedule's stored start value: -1 (or any negative) all robots, 0 the
        /// specific robots of the schedule, a positive number that many robots.
        /// </summary>
        public static StartStrategy GetStartStrategy(int startStrategy)
        {
            if (startStrategy < 0)
            {
                return StartStrategy.All;
            }

            return startStrategy == 0 ? StartStrategy.Specific : StartStrategy.RobotCount;
        }
    }
}
