using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    /// <summary>
    /// The job of a job state event, copied from the state change when the event is made; its
    /// output arguments are left out while large data is ignored.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public class SimpleJobEventDto
    {
        private readonly string _outputArguments;
        private bool _ignoreLargeData;

        public SimpleJobEventDto(IJobStateChangeData data)
        {
            Id = data.JobId.GetValueOrDefault();
            Key = data.JobKey;
            State = data.JobState;
            StartTime = data.JobStartTime;
            ResumeTime = data.JobResumeTime;
            EndTime = data.JobEndTime;
            Info = data.JobInfo;
            Robot = new SimpleRobotEventDto { Id = data.RobotId, Name = data.RobotName, MachineName = data.HostMachineName };
            Release = new SimpleReleaseEventDto { Id = data.ProcessId, Key = data.ProcessKey.ToString(), ProcessKey = data.ProcessName };
            _outputArguments = data.OutputArguments;
        }

        public long Id { get; }
        public Guid Key { get; }
        public JobState State { get; }
        public DateTime? StartTime { get; }
        public DateTime? ResumeTime { get; }
        public DateTime? EndTime { get; }
        public string Info { get; }
        public JValue OutputArguments => _ignoreLargeData ? JValue.CreateNull() : RawJson.Create(_outputArguments);
        public SimpleRobotEventDto Robot { get; }
        public SimpleReleaseEventDto Release { get; }

        public void IgnoreLargeData(bool ignoreLargeData)
        {
            _ignoreLargeData = ignoreLargeData;
        }
    }
}
