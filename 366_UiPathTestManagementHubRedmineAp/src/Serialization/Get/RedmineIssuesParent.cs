/*
 * Maps a list response: the "issues" array plus "total_count", the server's count of all matching
 * issues.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Get;

public class RedmineIssuesParent
{
    [JsonProperty]
    public IEnumerable<RedmineIssue> Issues { get; set; }

    [JsonProperty("total_count")]
    public int TotalCount { get; set; }
}
