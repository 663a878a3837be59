using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.Platform.Rbac.Enums;

namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// Parent class for request parameters to assign resource user role
/// Resource type is always required
/// </summary>
public class CreateResourceUserRolesRequestDto : BaseDto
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

    /// <summary>
    /// User type. (User/Group)
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonProperty("userType")]
    public IdentityObjectType UserType { get; set; }

    /// <summary>
    /// Role names
    /// </summary>
    [JsonProperty("roleName")]
    public string[] RoleNames { get; set; }
}

/// <summary>
/// Response DTO for assigning resource user role to both Users and Groups
/// </summary>
public class CreateResourceUserRolesResponseDto : BaseDto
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
    [JsonProperty("userId")]
    public Guid UserOrGroupId { get; set; }

    /// <summary>
    /// Role names
    /// </summary>
    [JsonProperty("roleName")]
    public string[] RoleNames { get; set; }
}
