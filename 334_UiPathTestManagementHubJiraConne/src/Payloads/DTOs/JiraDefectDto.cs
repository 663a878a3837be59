/*
 * Defect record linking a Jira issue, by id and key, to a test-management defect and project. It
 * also holds the sync state, the time of the last sync, a name and a description.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

public class JiraDefectDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ConnectionId { get; set; }

    [JsonProperty]
    public int JiraId { get; set; }

    [JsonProperty]
    public string JiraKey { get; set; }

    [JsonProperty]
    public Guid TmDefectId { get; set; }

    [JsonProperty]
    public Guid TmProjectId { get; set; }

    /// <summary>
    /// Updated through UpdateJiraDefect, which carries the same SyncStatus type.
    /// </summary>
    [JsonProperty]
    public SyncStatus SyncStatus { get; set; }

    [JsonProperty]
    public DateTime SyncDatetime { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public string Description { get; set; }

    /// <summary>
    /// Serializes every property, Description included, with the C# property names as JSON keys.
    /// </summary>
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
