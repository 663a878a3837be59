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

    /// <summary>
    /// Resource type the role applies to.
    /// </summary>
    [newton.JsonProperty("resourceType")]
    public string ResourceType { get; set; }

    /// <summary>
    /// Permission names held by the role.
    /// </summary>
    [newton.JsonProperty("permissions")]
    public IEnumerable<string> Permissions { get; set; }
}
