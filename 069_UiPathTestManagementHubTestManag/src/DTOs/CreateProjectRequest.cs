/*
 * Holds the fields for creating a project, including the prefix stored with it.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateProjectRequest
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("projectPrefix")]
    public string ProjectPrefix { get; set; }

    /// <summary>
    /// This defaults to true, so a request that omits isActive creates an active project.
    /// </summary>
    [JsonProperty("isActive")]
    public bool IsActive { get; set; } = true;
}
