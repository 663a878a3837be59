/*
 * Command to create a Jira connection. The profile maps a ConnectorCreated event into it and maps
 * it onto JiraConnectionEntity, where ProjectId becomes TmProjectId. The JSON names are the C#
 * property names.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;

public class CreateJiraConnection : CommandBase, IProjectAware
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string ServerUrl { get; set; }

    [JsonProperty]
    public string WebUrl { get; set; }

    [JsonProperty]
    public string Username { get; set; }

    [JsonProperty]
    public string Password { get; set; }

    [JsonProperty]
    public string ProjectKey { get; set; }

    /// <summary>
    /// Copied to the entity's TmProjectId by an explicit ForMember, not by name.
    /// </summary>
    [JsonProperty]
    public Guid ProjectId { get; set; }

    [JsonProperty]
    public string Token { get; set; }

    [JsonProperty]
    public string DefectType { get; set; }

    [JsonProperty]
    public string CloudApiToken { get; set; }

    [JsonProperty]
    public string Type { get; set; }
}
