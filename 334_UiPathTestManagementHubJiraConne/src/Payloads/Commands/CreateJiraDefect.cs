/*
 * Command to create a defect record that links a test-management defect and project to a Jira
 * issue by its numeric id and key, with a list of linked requirement ids.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;

public class CreateJiraDefect : CommandBase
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

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public string Description { get; set; }

    [JsonProperty]
    public IEnumerable<Guid> LinkedRequirements { get; set; }

    /// <summary>
    /// Serializes every public property, Description and the whole LinkedRequirements list
    /// included. A null list is written as JSON null.
    /// </summary>
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
