/*
 * Command that creates or updates a connection's Jira settings, with camelCase JSON names.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;

public class CreateOrUpdateJiraConfiguration : CommandBase
{
    [JsonProperty("connectionId")]
    public Guid ConnectionId { get; set; }

    [JsonProperty("serverUrl")]
    public string ServerUrl { get; set; }

    [JsonProperty("webUrl")]
    public string WebUrl { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    /// <summary>
    /// The profile's mapping to JiraConnectionEntity ignores this and CloudApiToken, so they never
    /// reach the entity through that map. Only the URLs, username, project key, defect type and
    /// type are copied by name.
    /// </summary>
    [JsonProperty("password")]
    public string Password { get; set; }

    [JsonProperty("projectKey")]
    public string ProjectKey { get; set; }

    [JsonProperty("defectType")]
    public string DefectType { get; set; }

    [JsonProperty("cloudApiToken")]
    public string CloudApiToken { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }
}
