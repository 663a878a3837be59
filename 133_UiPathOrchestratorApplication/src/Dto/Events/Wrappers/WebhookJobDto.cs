/*
 * Read-only webhook view of a job. Each property reads the wrapped JobDto when accessed, so the
 * payload shows the object as it is at serialization time. Robot and release are wrapped in their
 * own webhook views on every read, and the flag set by IgnoreLargeData replaces the input and
 * output arguments with JSON null. The naming strategy keeps property names as declared here.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Application.Dto.Jobs;
using UiPath.Orchestrator.Core.Enums;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public sealed class WebhookJobDto
    {
        private readonly JobDto _wrapped;
        /// <summary>
        /// False by default, so arguments are included until IgnoreLargeData(true) is called.
        /// </summary>
        private bool _ignoreLargeData;

        public WebhookJobDto(JobDto wrapped)
        {
            _wrapped = wrapped ?? throw new ArgumentNullException(nameof(wrapped));
        }

        public long Id => _wrapped.Id;
        public Guid Key => _wrapped.Key;
        public DateTime CreationTime => _wrapped.CreationTime;
        public DateTime? StartTime => _wrapped.StartTime;
        public DateTime? EndTime => _wrapped.EndTime;
        public JobState State => _wrapped.State;
        public string Source => _wrapped.Source;
        public JobSourceType SourceType => _wrapped.SourceType;
        public Guid BatchExecutionKey => _wrapped.BatchExecutionKey;
        public string Info => _wrapped.Info;
        public long? StartingScheduleId => _wrapped.StartingScheduleId;
        public string ReleaseName => _wrapped.ReleaseName;
        public JobType Type => _wrapped.Type;
        public string HostMachineName => _wrapped.HostMachineName;

        /// <summary>
        /// Null when the job has no robot; otherwise a new wrapper is created on every read.
        /// </summary>
        public WebhookRobotDto Robot => _wrapped.Robot == null ? null : new WebhookRobotDto(_wrapped.Robot);
        public WebhookReleaseDto Release => _wrapped.Release == null ? null : new WebhookReleaseDto(_wrapped.Release);
        /// <summary>
        /// With the flag set, both arguments serialize as JSON null instead of the value
        /// RawJson.Create builds from the stored arguments.
        /// </summary>
        public JValue InputArguments => !_ignoreLargeData ? RawJson.Create(_wrapped.InputArguments) : JValue.CreateNull();
        public JValue OutputArguments => !_ignoreLargeData ? RawJson.Create(_wrapped.OutputArguments) : JValue.CreateNull();
        public RobotType? RuntimeType => _wrapped.RuntimeType;
        public ProcessType ProcessType => _wrapped.ProcessType;
        public int? SpecificPriorityValue => _wrapped.SpecificPriorityValue;

        public void IgnoreLargeData(bool ignoreLargeData)
        {
            _ignoreLargeData = ignoreLargeData;
        }
    }
}
