/*
 * Relation body that links to another issue by its id.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Post;

public class Relation
{
    [JsonProperty("issue_to_id")]
    public int RelatedIssue { get; set; }

    /// <summary>
    /// Stays "relates" unless a caller sets another type.
    /// </summary>
    [JsonProperty("relation_type")]
    public string RelationType { get; set; } = "relates";
}
