/*
 * Slim view of a test case log used for ordering. It names the log, its test case and its
 * execution, gives the test case key, name and version, and holds the execution order.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLogForOrderingDto
    {
        /// <summary>
        /// A bare attribute, so the key is Id rather than id.
        /// </summary>
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty("objKey")]
        public virtual string ObjKey { get; set; }

        [JsonProperty("testCaseName")]
        public string TestCaseName { get; set; }

        [JsonProperty("testCaseVersion")]
        public string TestCaseVersion { get; set; }

        [JsonProperty("testExecutionId")]
        public Guid TestExecutionId { get; set; }

        [JsonProperty("testCaseId")]
        public Guid TestCaseId { get; set; }

        [JsonProperty("executionOrder")]
        public int ExecutionOrder { get; set; }
    }
}
