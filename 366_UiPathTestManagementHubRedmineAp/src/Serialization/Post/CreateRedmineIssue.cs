/*
 * Wraps an issue under the "issue" key for serialization as a request body.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Post;

public class CreateRedmineIssue
{
    [JsonProperty("issue")]
    public Issue Issue { get; set; }
}
