/*
 * Data about an Orchestrator job, with nullable start and end times, a state, and process, source,
 * environment and package names. Id is internal, not public.
 */
using UiPath.Models;
using System;

namespace UiPath.Models
{
    public class OrchestratorJob
    {
        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public JobState State { get; set; }

        public string ProcessName { get; set; }

        public string Source { get; set; }

        public string EnvironmentName { get; set; }

        public string PackageName { get; set; }
        internal long? Id { get; set; }
    }
}
