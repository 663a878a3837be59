/*
 * Describes one issue type listed inside a project response by numeric id, name and description.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.JiraApi.Serialization.Get
{
    public class JiraIssueType
    {
        [JsonProperty]
        public int Id { get; set; }

        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public string Description { get; set; }
    }
}
