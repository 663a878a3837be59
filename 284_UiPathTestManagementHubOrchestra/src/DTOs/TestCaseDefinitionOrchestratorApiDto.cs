/*
 * Camel-case JSON form of a test case definition; unlike TestCaseDefinitionDto it has no numeric
 * Id, only the unique GUID.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestCaseDefinitionOrchestratorApiDto
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("packageIdentifier")]
        public string PackageIdentifier { get; set; }
        [JsonProperty("uniqueId")]
        public Guid UniqueId { get; set; }
        [JsonProperty("appVersion")]
        public string AppVersion { get; set; }
    }
}
