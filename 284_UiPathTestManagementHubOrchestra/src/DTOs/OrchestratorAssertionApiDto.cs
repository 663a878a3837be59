/*
 * Assertion record deserialized from camelCase JSON; it mirrors TestCaseAssertionDto, which uses
 * PascalCase names for the same fields.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class OrchestratorAssertionApiDto
    {
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("payload")]
        public string Payload { get; set; }
        [JsonProperty("succeeded")]
        public bool Succeeded { get; set; }
        [JsonProperty("hasScreenshot")]
        public bool HasScreenshot { get; set; }
        /// <summary>
        /// Mapped from the JSON field CreationTime, which is PascalCase unlike the other fields
        /// here.
        /// </summary>
        [JsonProperty("CreationTime")]
        public DateTime Created { get; set; }
    }
}
