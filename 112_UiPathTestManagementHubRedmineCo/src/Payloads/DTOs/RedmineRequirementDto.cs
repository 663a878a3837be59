/*
 * Row-shaped record of one link between a Redmine id and a test management requirement. It matches
 * the Requirements table columns except TenantId.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;

using System;

using Newtonsoft.Json;

public class RedmineRequirementDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ConnectionId { get; set; }

    [JsonProperty]
    public int RedmineId { get; set; }

    [JsonProperty]
    public Guid TmRequirementId { get; set; }

    [JsonProperty]
    public Guid TmProjectId { get; set; }

    /// <summary>
    /// Serializes every property as it is, and nothing is blanked first, unlike the connection DTO.
    /// </summary>
    public override string ToString() => JsonConvert.SerializeObject(this);
}
