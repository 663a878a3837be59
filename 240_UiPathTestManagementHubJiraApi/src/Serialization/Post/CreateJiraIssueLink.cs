/*
 * Builds the body for linking two issues: a link type by name, the two issue keys and an optional
 * comment body. InIssue is written under outwardIssue and OutIssue under inwardIssue, so the JSON
 * names decide the link direction. The nested classes have no attribute mappings and serialize
 * under their C# property names.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.JiraApi.Serialization.Post
{
    public class CreateJiraIssueLink
    {
        [JsonProperty("type")]
        public LinkType Type { get; set; }

        [JsonProperty("outwardIssue")]
        public InwardIssue InIssue { get; set; }

        [JsonProperty("inwardIssue")]
        public OutwardIssue OutIssue { get; set; }

        [JsonProperty("comment")]
        public Comment LinkComment { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }

    public class LinkType
    {
        public string Name { get; set; }
    }

    public class InwardIssue
    {
        public string Key { get; set; }
    }

    public class OutwardIssue
    {
        public string Key { get; set; }
    }

    public class Comment
    {
        public string Body { get; set; }
    }
}
