/*
 * Builds the body for creating an issue: a fields object holding the project id, summary,
 * description and issue type id under lowercase JSON names. Ids are sent as strings. ToString
 * gives JSON text, but the client serializes the object with its own shared settings.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.JiraApi.Serialization.Post
{
    public class CreateJiraIssue
    {
        [JsonProperty("fields")]
        public Field Fields { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }

    public class Field
    {
        [JsonProperty("project")]
        public Project Project { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("issuetype")]
        public Issuetype IssueType { get; set; }
    }

    public class Project
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }

    public class Issuetype
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
