/*
 * Job fields read from Orchestrator JSON: its key, start and end times, and input and output
 * arguments kept as raw strings.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class JobDto
    {
        [JsonProperty("Key")]
        public Guid Key { get; set; }

        /// <summary>
        /// Nullable, so a missing or null time maps to null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty("StartTime")]
        public DateTime? StartTime { get; set; }

        [JsonProperty("EndTime")]
        public DateTime? EndTime { get; set; }

        [JsonProperty("InputArguments")]
        public string InputArguments { get; set; }

        [JsonProperty("OutputArguments")]
        public string OutputArguments { get; set; }
    }
}
