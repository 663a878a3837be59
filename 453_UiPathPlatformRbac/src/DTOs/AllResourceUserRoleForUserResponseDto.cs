using newton=Newtonsoft.Json;
using newtonconverters=Newtonsoft.Json.Converters;
using UiPath.Platform.Rbac.Enums;

namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// DTO containing resource role name. Used for the ... API.
/// </summary>
public class AllResourceUserRoleForUserResponseDto : BaseDto
{
    /// <summary>
    /// Resource Type e.g. Machine, Folder, Tenant
    /// </summary>
    [newton.JsonProperty("resourceType")]
    public string ResourceType { get; set; }

    /// <summary>
    /// Resource GUID
    /// </summary>
    [newton.JsonProperty("resourceId")]
    public Guid ResourceId { get; set; }

    /// <summary>
    /// User or group GUID
    /// </summary>
    [newton.JsonProperty("userOrGroupId")]
    public Guid UserOrGroupId { get; set; }

    /// <summary>
    /// Role name e.g. Security Administrator
    /// </summary>
    [newton.JsonProperty("roleName")]
    public string RoleName { get; set; }

    /// <summary>
    /// Type of user e.g. group or user
    /// </summary>
    [newton.JsonProperty("userType")]
    [newton.JsonConverter(typeof(newtonconverters.StringEnumConverter))]
    public IdentityObjectType UserType { get; set; }
}
