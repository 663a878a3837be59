using System;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Heartbeat
{
    /// <summary>
    /// What a robot's heartbeat reports about the job it runs.
    /// </summary>
    public class JobHeartbeatData : IJobStateChangeData
    {
        public int TenantId { get; set; }
        public long? OrganizationUnitId { get; set; }
        public long? JobId { get; set; }
        public Guid JobKey { get; set; }
        public JobState JobState { get; set; }
        public DateTime? JobStartTime { get; set; }
        public DateTime? JobResumeTime { get; set; }
        public DateTime? JobEndTime { get; set; }
        public string JobInfo { get; set; }
        public long RobotId { get; set; }
        public string RobotName { get; set; }
        public string HostMachineName { get; set; }
        public long ProcessId { get; set; }
        public Guid ProcessKey { get; set; }
        public string ProcessName { get; set; }
        public string OutputArguments { get; set; }
    }
}
