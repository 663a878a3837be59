using System;
using Abp.Application.Services.Dto;
using UiPath.Orchestrator.Application.Dto.Releases;
using UiPath.Orchestrator.Application.Dto.Robots;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Jobs
{
    /// <summary>
    /// A job: one run of a release's process on a robot.
    /// </summary>
    public class JobDto : EntityDto<long>
    {
        public Guid Key { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public JobState State { get; set; }
        public string Source { get; set; }
        public JobSourceType SourceType { get; set; }
        public Guid BatchExecutionKey { get; set; }
        public string Info { get; set; }
        public long? StartingScheduleId { get; set; }
        public string ReleaseName { get; set; }
        public JobType Type { get; set; }
        public string HostMachineName { get; set; }
        public RobotDto Robot { get; set; }
        public ReleaseDto Release { get; set; }
        public string InputArguments { get; set; }
        public string OutputArguments { get; set; }
        public RobotType? RuntimeType { get; set; }
        public ProcessType ProcessType { get; set; }
        public int? SpecificPriorityValue { get; set; }
    }
}
