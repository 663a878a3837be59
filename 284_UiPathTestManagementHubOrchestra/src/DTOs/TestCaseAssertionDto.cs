/*
 * Assertion record in PascalCase JSON, holding a message, a payload, and success and screenshot
 * flags.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestCaseAssertionDto
    {
        [JsonProperty("Id")]
        public long Id { get; set; }
        [JsonProperty("Message")]
        public string Message { get; set; }
        [JsonProperty("Payload")]
        public string Payload { get; set; }
        [JsonProperty("Succeeded")]
        public bool Succeeded { get; set; }
        [JsonProperty("HasScreenshot")]
        public bool HasScreenshot { get; set; }
        /// <summary>
        /// Named Created in code but bound to the JSON field CreationTime.
        /// </summary>
        [JsonProperty("CreationTime")]
        public DateTime Created { get; set; }
    }
}
