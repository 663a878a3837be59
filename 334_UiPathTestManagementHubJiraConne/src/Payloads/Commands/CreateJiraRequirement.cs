/*
 * Command to create a requirement record that pairs a Jira issue id and key with a test-management
 * requirement, project and connection.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;

public class CreateJiraRequirement : CommandBase
{
    [JsonProperty]
    public Guid ConnectionId { get; set; }

    [JsonProperty]
    public int JiraId { get; set; }

    [JsonProperty]
    public string JiraKey { get; set; }

    [JsonProperty]
    public Guid TmRequirementId { get; set; }

    [JsonProperty]
    public Guid TmProjectId { get; set; }
}
