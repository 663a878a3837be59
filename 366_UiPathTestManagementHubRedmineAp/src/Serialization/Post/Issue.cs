/*
 * Request body fields for an issue, written with Redmine's snake_case key names.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Post;

public class Issue
{
    [JsonProperty("project_id")]
    public int ProjectId { get; set; }

    [JsonProperty("status_id")]
    public RedmineIssueStatus StatusId { get; set; }

    [JsonProperty("tracker_id")]
    public int TrackerId { get; set; }

    [JsonProperty("subject")]
    public string Subject { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    /// <summary>
    /// When Uploads is null the key is left out, but an empty list still writes an empty array.
    /// </summary>
    [JsonProperty("uploads", NullValueHandling = NullValueHandling.Ignore)]
    public IEnumerable<Upload> Uploads { get; set; }
}
