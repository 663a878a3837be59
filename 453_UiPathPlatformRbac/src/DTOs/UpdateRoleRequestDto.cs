/*
 * Carries a role update as JSON: the role's id, new description and permission names.
 */
using Newtonsoft.Json;

namespace UiPath.Platform.Rbac.DTOs;

public class UpdateRoleRequestDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("permissions")]
    public IEnumerable<string> Permissions { get; set; }
}
