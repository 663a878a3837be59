/*
 * Holds one polled change to a Redmine issue and maps it to and from JSON through the Newtonsoft
 * property names. Action carries the kind of change as one of the string constants below.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.JiraApi.Serialization.Get
{
    public class PolledRedmineData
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

        /// <summary>
        /// Serializes the whole object with the same property names the attributes define.
        /// </summary>
        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
