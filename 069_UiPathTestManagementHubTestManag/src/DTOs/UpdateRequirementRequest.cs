/*
 * Request updating a requirement's name and description.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UpdateRequirementRequest
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }
}
