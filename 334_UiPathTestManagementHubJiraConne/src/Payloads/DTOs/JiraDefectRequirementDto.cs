/*
 * One defect-to-requirement link within a connection. It is the per-pair form of
 * CreateJiraDefectRequirements.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

public class JiraDefectRequirementDto
{
    [JsonProperty]
    public Guid DefectId { get; set; }

    [JsonProperty]
    public Guid ConnectionId { get; set; }

    [JsonProperty]
    public Guid RequirementId { get; set; }

    /// <summary>
    /// Produces a three-field JSON object.
    /// </summary>
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
