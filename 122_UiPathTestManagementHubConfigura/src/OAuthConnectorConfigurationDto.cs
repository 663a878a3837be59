/*
 * One OAuth client id, stored per connector type in ConfigDto.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Configuration.Abstractions.DTOs;

public class OAuthConnectorConfigurationDto
{
    [JsonProperty("clientId")]
    public string ClientId { get; set; }
}
