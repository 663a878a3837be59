/*
 * Wraps an Issue under "issue", the same JSON shape as CreateRedmineIssue.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Post;

public class PatchRedmineIssue
{
    [JsonProperty("issue")]
    public Issue Issue { get; set; }
}
