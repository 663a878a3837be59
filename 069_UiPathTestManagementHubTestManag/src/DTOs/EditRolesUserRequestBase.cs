/*
 * Abstract base for role edit requests, pairing a directory user with an array of role names.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public abstract class EditRolesUserRequestBase
{
    [JsonProperty("directoryUser")]
    public DirectoryUserDto DirectoryUser { get; set; }

    [JsonProperty("roleNames")]
    public string[] RoleNames { get; set; }
}
