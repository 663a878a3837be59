/*
 * Payload for a run-job operation: hash strings for process, inputs, user, machine and output,
 * priority and robot type from the Orchestrator client enums, job count, timeout and completion
 * flags.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Telemetry.Data.Operation
{
    internal class RunJobOperationData : OrchestratorData
    {
        public string ProcessHash { get; set; }
        public string InputParamsHash { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public JobPriority2 Priority { get; set; }
        /// <summary>
        /// Nullable, so a run with no job type serializes as null; a set value is written by name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public RobotType? JobType { get; set; }
        public long NumberOfJobs { get; set; }
        public string UserHash { get; set; }
        public string MachineHash { get; set; }
        public string OutputHash { get; set; }
        public long Timeout { get; set; }

        public bool FailTaskOnJobFail { get; set; }
        public bool WaitForJobCompletion { get; set; }

        public RunJobOperationData(string key) : base(key)
        {
        }
    }
}
