/*
 * Test case in PascalCase JSON, tying a numeric id to a release, version number, enabled flag and
 * its TestCaseDefinitionDto; OrchestratorTestSetDto holds a list of these.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestCaseOrchestratorDto
    {
        [JsonProperty("Id")]
        public long Id { get; set; }
        [JsonProperty("ReleaseId")]
        public long ReleaseId { get; set; }
        [JsonProperty("VersionNumber")]
        public string VersionNumber { get; set; }
        [JsonProperty("Enabled")]
        public bool Enabled { get; set; }
        [JsonProperty("Definition")]
        public TestCaseDefinitionDto Definition { get; set; }
    }
}
