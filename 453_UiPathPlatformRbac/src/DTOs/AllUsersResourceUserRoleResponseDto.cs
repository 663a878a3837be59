using newton=Newtonsoft.Json;

namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// DTO containing resource role name. Used for the ... API.
/// </summary>
public class AllUsersResourceUserRoleResponseDto : BaseDto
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
    /// Role GUID
    /// </summary>
    [newton.JsonProperty("RoleId")]
    public Guid RoleId { get; set; }
}
