/*
 * Request body naming the one test case whose execution should start.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class StartTestCaseExecutionRequest
    {
        [JsonProperty("testCaseId")]
        public Guid TestCaseId { get; set; }
    }
}
