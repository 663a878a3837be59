using newton=Newtonsoft.Json;

namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// DTO containing resource role name. Used for the ... API.
/// </summary>
public class CreateResourceUserRoleResponseDto : BaseDto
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
    [newton.JsonProperty("userId")]
    public Guid UserOrGroupId { get; set; }

    /// <summary>
    /// Role name e.g. Security Administrator
    /// </summary>
    [newton.JsonProperty("roleName")]
    public string RoleName { get; set; }
}
