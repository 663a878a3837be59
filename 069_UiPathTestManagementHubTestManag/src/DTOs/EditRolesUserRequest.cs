/*
 * Role edit request for a directory user, scoped to one project by its id.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class EditRolesUserRequest : EditRolesUserRequestBase
{
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }
}
