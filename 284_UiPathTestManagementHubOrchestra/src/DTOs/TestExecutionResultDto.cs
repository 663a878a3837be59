/*
 * Start and end times of a test execution, each null when absent from the JSON.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestExecutionResultDto
    {
        [JsonProperty("startTime")]
        public DateTime? StartTime { get; set; }

        [JsonProperty("endTime")]
        public DateTime? EndTime { get; set; }
    }
}
