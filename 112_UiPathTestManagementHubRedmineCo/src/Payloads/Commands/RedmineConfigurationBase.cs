/*
 * Base command that holds what is needed to reach a Redmine server: connection id, server URL,
 * username, password, token and project identifier, each under a camelCase JSON key that derived
 * commands inherit.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;

using System;

using Newtonsoft.Json;

using UiPath.TestManagementHub.Common.Messaging;

public class RedmineConfigurationBase : CommandBase
{
    [JsonProperty("connectionId")]
    public Guid ConnectionId { get; set; }

    [JsonProperty("serverUrl")]
    public string ServerUrl { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("password")]
    public string Password { get; set; }

    [JsonProperty("projectIdentifier")]
    public string ProjectIdentifier { get; set; }

    [JsonProperty("token")]
    public string Token { get; set; }
}
