/*
 * Requirement record pairing a Jira issue id and key with a test-management requirement and
 * project under a connection.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

public class JiraRequirementDto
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
    public Guid TmRequirementId { get; set; }

    [JsonProperty]
    public Guid TmProjectId { get; set; }

    /// <summary>
    /// Serializes all six properties with their C# names.
    /// </summary>
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
