/*
 * Release id and version number of a test release, with the folder read from OrganizationUnitId in
 * JSON.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestReleaseVersionDto
    {
        [JsonProperty("ReleaseId")]
        public long ReleaseId { get; set; }
        [JsonProperty("VersionNumber")]
        public string VersionNumber { get; set; }
        [JsonProperty("OrganizationUnitId")]
        public long FolderId { get; set; }
    }
}
