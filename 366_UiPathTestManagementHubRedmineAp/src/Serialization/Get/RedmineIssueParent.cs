/*
 * Maps a response whose top-level "issue" object holds one issue.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Get;

public class RedmineIssueParent
{
    [JsonProperty]
    public RedmineIssue Issue { get; set; }
}
