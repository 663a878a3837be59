/*
 * Shared connection fields for configuration commands, with camelCase JSON keys. The profile maps
 * this type to QtestConfiguration, where Password becomes EncryptedPassword;
 * CreateOrUpdateQtestConfiguration's map to the entity skips Password.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;

public class QtestConfigurationBase : CommandBase
{
    [JsonProperty("connectionId")]
    public Guid ConnectionId { get; set; }

    [JsonProperty("serverUrl")]
    public string ServerUrl { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("password")]
    public string Password { get; set; }

    [JsonProperty("projectId")]
    public string ProjectId { get; set; }

    [JsonProperty("token")]
    public string Token { get; set; }
}
