using System;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Jobs
{
    /// <summary>
    /// A change of a job's state as reported for it: the job, its robot and its process, in the
    /// tenant and folder it runs in.
    /// </summary>
    public interface IJobStateChangeData
    {
        int TenantId { get; }
        long? OrganizationUnitId { get; }
        long? JobId { get; }
        Guid JobKey { get; }
        JobState JobState { get; }
        DateTime? JobStartTime { get; }
        DateTime? JobResumeTime { get; }
        DateTime? JobEndTime { get; }
        string JobInfo { get; }
        long RobotId { get; }
        string RobotName { get; }
        string HostMachineName { get; }
        long ProcessId { get; }
        Guid ProcessKey { get; }
        string ProcessName { get; }
        string OutputArguments { get; }
    }
}
