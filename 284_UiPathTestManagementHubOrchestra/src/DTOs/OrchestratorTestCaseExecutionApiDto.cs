/*
 * Test-case execution read with camelCase JSON names: its test case, timings, assertions and
 * attachments as API-shaped DTOs, and arguments as raw strings. It parallels
 * OrchestratorTestCaseExecutionDto, which uses PascalCase names, a typed status and different
 * assertion and attachment models.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class OrchestratorTestCaseExecutionApiDto
    {
        [JsonProperty("testCase")]
        public TestCaseOrchestratorApiDto TestCase { get; set; }

        [JsonProperty("versionNumber")]
        public string VersionNumber { get; set; }

        [JsonProperty("startTime")]
        public DateTime? StartTime { get; set; }

        [JsonProperty("endTime")]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Kept as plain text, so any status value deserializes without enum conversion.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("dataVariationIdentifier")]
        public string DataVariationIdentifier { get; set; }

        [JsonProperty("testCaseAssertions")]
        public IEnumerable<OrchestratorAssertionApiDto> TestCaseAssertions { get; set; }

        /// <summary>
        /// Attachment metadata only; file content travels separately.
        /// </summary>
        [JsonProperty("testCaseExecutionAttachments")]
        public IEnumerable<OrchestratorTestCaseExecutionAttachmentApiDto> TestCaseExecutionAttachments { get; set; }

        [JsonProperty("inputArguments")]
        public string InputArguments { get; set; }

        [JsonProperty("outputArguments")]
        public string OutputArguments { get; set; }

        [JsonProperty("info")]
        public string Info { get; set; }

        [JsonProperty("hostMachineName")]
        public string HostMachineName { get; set; }
        [JsonProperty("robotName")]
        public string RobotName { get; set; }

        /// <summary>
        /// Non-nullable, so a missing executionOrder reads as 0.
        /// </summary>
        [JsonProperty("executionOrder")]
        public int ExecutionOrder { get; set; }
    }
}
