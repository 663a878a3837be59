/*
 * A permission entry scoped to one project, with a flag marking the owner.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class ProjectPermissionDto : PermissionBaseDto
{
    public Guid ProjectId { get; set; }
    public bool IsOwner { get; set; }
}
