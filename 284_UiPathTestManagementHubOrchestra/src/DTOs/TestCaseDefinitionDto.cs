/*
 * Test case definition with a numeric id, package identifier, unique GUID and app version, bound
 * to PascalCase JSON names. TestCaseDefinitionOrchestratorApiDto has the same fields except Id.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestCaseDefinitionDto
    {
        [JsonProperty("Id")]
        public long Id { get; set; }
        [JsonProperty("Name")]
        public string Name { get; set; }
        [JsonProperty("PackageIdentifier")]
        public string PackageIdentifier { get; set; }
        [JsonProperty("UniqueId")]
        public Guid UniqueId { get; set; }
        [JsonProperty("AppVersion")]
        public string AppVersion { get; set; }
    }
}
