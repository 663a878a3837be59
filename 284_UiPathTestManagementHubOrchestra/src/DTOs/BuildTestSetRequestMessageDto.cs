/*
 * Carries the release, version number and test-case unique ids used to build a test set,
 * serialized by Newtonsoft.Json under PascalCase names.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class BuildTestSetRequestMessageDto
    {
        [JsonProperty("ReleaseId")]
        public long ReleaseId { get; set; }

        [JsonProperty("VersionNumber")]
        public string VersionNumber { get; set; }

        [JsonProperty("TestCaseUniqueIds")]
        public IEnumerable<Guid> TestCaseUniqueIds { get; set; }

        /// <summary>
        /// Nullable, so an absent value stays distinct from false.
        /// </summary>
        [JsonProperty("EnableCoverage")]
        public bool? EnableCoverage { get; set; }
    }
}
