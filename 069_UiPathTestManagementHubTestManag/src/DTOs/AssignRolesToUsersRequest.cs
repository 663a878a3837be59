/*
 * Describes a request that grants named roles to directory users. The abstract base holds the
 * users and role names, and this variant adds the project they apply to.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class AssignRolesToUsersRequest : AssignRolesToUsersRequestBase
{
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }
}

/// <summary>
/// Shared by the project-level and tenant-level role assignment requests.
/// </summary>
public abstract class AssignRolesToUsersRequestBase
{
    [JsonProperty("directoryUsers")]
    public System.Collections.Generic.IEnumerable<DirectoryUserDto> DirectoryUsers { get; set; }

    [JsonProperty("roleNames")]
    public string[] RoleNames { get; set; }
}
