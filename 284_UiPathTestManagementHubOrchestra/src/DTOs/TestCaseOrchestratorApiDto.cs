/*
 * Camel-case JSON form of a test case: release id, version number, enabled flag and nested
 * definition, without the numeric Id that TestCaseOrchestratorDto has.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestCaseOrchestratorApiDto
    {
        [JsonProperty("releaseId")]
        public long ReleaseId { get; set; }
        [JsonProperty("versionNumber")]
        public string VersionNumber { get; set; }
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
        [JsonProperty("definition")]
        public TestCaseDefinitionOrchestratorApiDto Definition { get; set; }
    }
}
