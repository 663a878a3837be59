/*
 * Test package identifier with its latest version and latest prerelease version, both kept as
 * strings rather than parsed version types.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestPackageInfoDto
    {
        [JsonProperty("PackageIdentifier")]
        public string PackageIdentifier { get; set; }
        [JsonProperty("LatestVersion")]
        public string LatestVersion { get; set; }
        [JsonProperty("LatestPrereleaseVersion")]
        public string LatestPrereleaseVersion { get; set; }
    }
}
