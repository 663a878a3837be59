/*
 * Request carrying the project's time zone as a string.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UpdateProjectSettingsRequest
{
    [JsonProperty("projectTimeZone")]
    public string ProjectTimeZone { get; set; }
}
