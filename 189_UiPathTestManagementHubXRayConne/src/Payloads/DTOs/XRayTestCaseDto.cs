/*
 * Stored link between a Jira test issue and a project's test case, scoped to one connection;
 * snake_case JSON names come from attributes, while Id keeps its C# name.
 */
using System;

using Newtonsoft.Json;

namespace UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs
{
    public class XRayTestCaseDto
    {
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty("connection_id")]
        public Guid ConnectionId { get; set; }

        [JsonProperty("jira_id")]
        public int JiraId { get; set; }

        [JsonProperty("jira_key")]
        public string JiraKey { get; set; }

        [JsonProperty("tm_test_case_id")]
        public Guid TmTestCaseId { get; set; }

        [JsonProperty("tm_project_id")]
        public Guid TmProjectId { get; set; }
    }
}
