/*
 * Request updating a project's name, description and authorization flag; the flag is a plain bool,
 * so an omitted value reads as false.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UpdateProjectRequest
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("isAuthorizationEnabled")]
    public bool IsAuthorizationEnabled { get; set; }
}
