/*
 * Holds a JSON request pairing directory users with one project id and role name under explicit
 * camelCase keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateProjectPermissionsRequest
{
    [JsonProperty("directoryUsers")]
    public IEnumerable<DirectoryUserDto> DirectoryUsers { get; set; }

    /// <summary>
    /// A missing projectId leaves Guid.Empty, since Guid cannot be null.
    /// </summary>
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("roleName")]
    public string RoleName { get; set; }
}
