/*
 * Command that links one defect to a set of requirement ids under a connection, with a JSON
 * ToString for output.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;

public class CreateJiraDefectRequirements : CommandBase
{
    [JsonProperty]
    public Guid DefectId { get; set; }

    [JsonProperty]
    public Guid ConnectionId { get; set; }

    [JsonProperty]
    public IEnumerable<Guid> RequirementIds { get; set; }

    /// <summary>
    /// All three properties are written, so the JSON grows with the number of RequirementIds.
    /// </summary>
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
