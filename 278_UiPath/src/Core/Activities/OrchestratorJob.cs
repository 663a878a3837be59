using System;

namespace UiPath.Core.Activities
{
    /// <summary>A job as Get Jobs gives it out and Stop Job takes it.</summary>
    public class OrchestratorJob
    {
        public long? Id { get; set; }
        public string Key { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string State { get; set; }
        public string ProcessName { get; set; }
        public string Source { get; set; }
    }

    /// <summary>What Time Trigger gives out about the job that it started.</summary>
    public class CurrentJobInfo : UiPath.Shared.Activities.Triggers.BaseJobInformation
    {
    }
}
