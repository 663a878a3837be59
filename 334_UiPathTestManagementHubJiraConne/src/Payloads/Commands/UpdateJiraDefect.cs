/*
 * Command that updates a defect's Jira id, key and sync state. The record is identified by Id.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;

public class UpdateJiraDefect : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public int JiraId { get; set; }

    [JsonProperty]
    public string JiraKey { get; set; }

    [JsonProperty]
    public SyncStatus SyncStatus { get; set; }
}
