/*
 * Asks to define a role from a name, an optional description and a set of permission strings,
 * scoped to a resource type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateRoleRequest
{
    /// <summary>
    /// Required.Always makes deserialization throw when the key is missing or null, and permissions
    /// below follow the same rule.
    /// </summary>
    [JsonProperty("name", Required = Required.Always)]
    public string Name { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("permissions", Required = Required.Always)]
    public IEnumerable<string> Permissions { get; set; }

    /// <summary>
    /// Populate writes the DefaultValue into a missing key, so an omitted resourceType becomes
    /// Tenant. The initializer covers objects built in code.
    /// </summary>
    [JsonProperty("resourceType", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(RoleResourceType.Tenant)]
    public RoleResourceType ResourceType { get; set; } = RoleResourceType.Tenant;
}
