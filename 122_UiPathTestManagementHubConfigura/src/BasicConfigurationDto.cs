/*
 * Carries one endpoint string, the section ConfigDto offers in place of EndpointsDto.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Configuration.Abstractions.DTOs;

public class BasicConfigurationDto
{
    [JsonProperty("endpoint")]
    public string Endpoint { get; set; }
}
