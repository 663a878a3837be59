/*
 * Wraps a relation under the "relation" key for serialization.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Post;

public class RelationParent
{
    [JsonProperty("relation")]
    public Relation Relation { get; set; }
}
