/*
 * Test-case execution read with PascalCase JSON names, linking a job by key and a test-set
 * execution and test case by numeric ids, with a typed status, assertions and attachments.
 * Arguments stay raw strings, and start and end times are nullable so an execution without them
 * can still be represented.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class OrchestratorTestCaseExecutionDto
    {
        [JsonProperty("Id")]
        public long Id { get; set; }

        [JsonProperty("JobKey")]
        public Guid JobKey { get; set; }

        [JsonProperty("TestSetExecutionId")]
        public long TestSetExecutionId { get; set; }

        /// <summary>
        /// Holds the test case's id even when the expanded TestCase object is absent and stays
        /// null.
        /// </summary>
        [JsonProperty("TestCaseId")]
        public long TestCaseId { get; set; }

        [JsonProperty("TestCase")]
        public TestCaseOrchestratorDto TestCase { get; set; }

        [JsonProperty("VersionNumber")]
        public string VersionNumber { get; set; }

        [JsonProperty("StartTime")]
        public DateTime? StartTime { get; set; }

        [JsonProperty("EndTime")]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Typed as TestExecutionStatus, whose IsFinal extension treats only Failed, Passed and
        /// Cancelled as final.
        /// </summary>
        [JsonProperty("Status")]
        public TestExecutionStatus Status { get; set; }

        [JsonProperty("DataVariationIdentifier")]
        public string DataVariationIdentifier { get; set; }

        [JsonProperty("TestCaseAssertions")]
        public IEnumerable<TestCaseAssertionDto> TestCaseAssertions { get; set; }

        /// <summary>
        /// Uses TestCaseExecutionAttachmentDto, not the API attachment DTO used by the camelCase
        /// variant.
        /// </summary>
        [JsonProperty("TestCaseExecutionAttachments")]
        public IEnumerable<TestCaseExecutionAttachmentDto> TestCaseExecutionAttachments { get; set; }

        [JsonProperty("InputArguments")]
        public string InputArguments { get; set; }

        [JsonProperty("OutputArguments")]
        public string OutputArguments { get; set; }

        [JsonProperty("Info")]
        public string Info { get; set; }

        [JsonProperty("HostMachineName")]
        public string HostMachineName { get; set; }
        [JsonProperty("RobotName")]
        public string RobotName { get; set; }

        /// <summary>
        /// Non-nullable, so a missing value reads as 0.
        /// </summary>
        [JsonProperty("ExecutionOrder")]
        public int ExecutionOrder { get; set; }
    }
}
