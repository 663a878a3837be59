/*
 * Receives a project fetched by key, including its issue types from the issueTypes array. Id is
 * numeric here, while the post models send project ids as strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.JiraApi.Serialization.Get
{
    public class JiraProject
    {
        [JsonProperty]
        public string Self { get; set; }

        [JsonProperty]
        public int Id { get; set; }

        [JsonProperty]
        public string Key { get; set; }

        [JsonProperty]
        public string Description { get; set; }

        [JsonProperty("issueTypes")]
        public List<JiraIssueType> IssueTypes { get; set; }
    }
}
