/*
 * Removes permissions for the given users or groups within one project.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class DeleteProjectPermissionsRequest : DeletePermissionsRequestBase
{
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }
}
