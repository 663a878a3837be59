/*
 * Describes a kind of connector: its internal name, display name, description, image string and
 * the capabilities it offers, all under camelCase JSON keys.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Connectors.ConnectorContract;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class ConnectorTypeDto
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("displayName")]
    public string DisplayName { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("image")]
    public string Image { get; set; }

    [JsonProperty("capabilities")]
    public Capabilities Capabilities { get; set; }
}
