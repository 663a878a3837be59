using Newtonsoft.Json;

namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// Request DTO to delete a resource user
/// </summary>
public class DeleteResourceUserDto: BaseDto
{
    /// <summary>
    /// Type of resource
    /// </summary>
    [JsonProperty("resourceType")]
    public string ResourceType { get; set; }

    /// <summary>
    /// Resource Id
    /// </summary>
    [JsonProperty("resourceId")]
    public Guid ResourceId { get; set; }

    /// <summary>
    /// UserOrGroup Id
    /// </summary>
    [JsonProperty("userOrGroupId")]
    public Guid UserOrGroupId { get; set; }
}
