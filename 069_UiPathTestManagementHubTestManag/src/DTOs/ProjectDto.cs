/*
 * Project data on top of the shared base, adding a prefix and flags for authorization, active
 * state and SAP configuration.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class ProjectDto : BaseDto
{
    /// <summary>
    /// This is virtual so that ProjectLegacyDto can redeclare it under a snake_case key.
    /// </summary>
    [JsonProperty("projectPrefix")]
    public virtual string ProjectPrefix { get; set; }
    
    [JsonProperty("isAuthorizationEnabled")]
    public bool IsAuthorizationEnabled { get; set; }

    [JsonProperty("isActive")]
    public bool IsActive { get; set; }

    [JsonProperty("isSapConfigured")]
    public bool IsSapConfigured { get; set; }
}
