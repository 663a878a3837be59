namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// Resource user permissions
/// </summary>
public class ResourceUserPermissionsDto : ResourceUserDto
{
    /// <summary>
    /// Permissions. Assigned through Role
    /// </summary>
    public string[] Permissions { get; set; }
}
