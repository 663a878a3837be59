/*
 * Identifies one test case execution and the position it should run at.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestCaseExecution
    {
        [JsonProperty("testCaseExecutionId")]
        public long TestCaseExecutionId { get; set; }

        /// <summary>
        /// Stays 0 when the JSON gives no order.
        /// </summary>
        [JsonProperty("executionOrder")]
        public int ExecutionOrder { get; set; } = 0; // Default for non respectful sorting
    }
}
