using Newtonsoft.Json;

namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// Permission entity
/// </summary>
public class RolePermissionDto : BaseDto
{
    /// <summary>
    /// permission name
    /// </summary>
    [JsonProperty("permission")]
    public string Permission { get; set; }

    /// <summary>
    /// Role id
    /// </summary>
    [JsonProperty("roleId")]
    public Guid RoleId { get; set; }
}
