/*
 * Models an incoming webhook payload that names an action on an issue, along with the issue's id,
 * key, name, description and project key. Action is compared against the three ACTION constants.
 * ToString returns the payload as JSON under the same property names.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.JiraApi.Serialization.Get
{
    public class TMHWebhook
    {
        public const string ACTION_CREATE = "create";
        public const string ACTION_UPDATE = "update";
        public const string ACTION_DELETE = "delete";

        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("issueId")]
        public int IssueId { get; set; }

        [JsonProperty("issueKey")]
        public string IssueKey { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("projectKey")]
        public string ProjectKey { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
