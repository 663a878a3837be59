/*
 * Request updating a role's description and permissions.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UpdateRoleRequest
{
    /// <summary>
    /// Required.Always makes Json.NET reject a payload that lacks id or permissions, or gives
    /// either as null.
    /// </summary>
    [JsonProperty("id", Required = Required.Always)]
    public Guid Id { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("permissions", Required = Required.Always)]
    public IEnumerable<string> Permissions { get; set; }
}
