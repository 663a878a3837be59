using newton=Newtonsoft.Json;

namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// DTO containing role data. Used for the ... API.
/// </summary>
public class RoleDto : BaseDto
{
    /// <summary>
    /// Name of the role.
    /// </summary>
    [newton.JsonProperty("name")]
    public string Name { get; set; }

    /// <summary>
    /// Description of the role.
    /// </summary>
    [newton.JsonProperty("description")]
    public string Description { get; set; }
}
