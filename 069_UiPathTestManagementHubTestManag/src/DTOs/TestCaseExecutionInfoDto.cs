/*
 * Pairs a test case's unique id with its position in an execution, using PascalCase JSON keys.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{

    public class TestCaseExecutionInfoDto
    {
        [JsonProperty("UniqueId")]
        public Guid UniqueId { get; set; }

        /// <summary>
        /// Stays 0 when the JSON omits the value.
        /// </summary>
        [JsonProperty("ExecutionOrder")]
        public int ExecutionOrder { get; set; } = 0;
    }
}
