/*
 * Copies the job fields of a heartbeat into a flat webhook payload at construction, so later
 * changes to the heartbeat are not reflected. Robot and release details are nested as simple DTOs,
 * and JSON names keep their declared casing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using UiPath.Orchestrator.Core.Model.Heartbeat;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
    public class WebhookSimpleJobDto
    {
        public WebhookSimpleJobDto(JobHeartbeatData heartbeat)
        {
            // A heartbeat without a job id produces Id 0.
            Id = heartbeat.JobId.GetValueOrDefault();
            Key = heartbeat.JobKey;
            State = heartbeat.JobState;
            StartTime = heartbeat.JobStartTime;
            ResumeTime = heartbeat.JobResumeTime;
            EndTime = heartbeat.JobEndTime;
            Info = heartbeat.JobInfo;
            // Both nested objects are always created, even when the heartbeat carries no robot or
            // process details.
            Robot = new WebhookSimpleRobotDto
            {
                Id = heartbeat.RobotId,
                Name = heartbeat.RobotName,
                MachineName = heartbeat.HostMachineName,
            };
            Release = new WebhookSimpleReleaseDto
            {
                Id = heartbeat.ProcessId,
                Key = heartbeat.ProcessKey.ToString(),
                ProcessKey = heartbeat.ProcessName,
            };
            this.OutputArguments = RawJson.Create(heartbeat.OutputArguments);
        }

        public long Id { get; private set; }
        public Guid Key { get; private set; }

        public JobState State { get; private set; }
        /// <summary>
        /// The three time properties have internal setters, so code in this assembly can change
        /// them after construction.
        /// </summary>
        public DateTime? StartTime { get; internal set; }
        public DateTime? ResumeTime { get; internal set; }
        public DateTime? EndTime { get; internal set; }
        public string Info { get; private set; }
        public JValue OutputArguments { get; private set; }
        public WebhookSimpleRobotDto Robot { get; private set; }
        public WebhookSimpleReleaseDto Release { get; private set; }
    }
}
