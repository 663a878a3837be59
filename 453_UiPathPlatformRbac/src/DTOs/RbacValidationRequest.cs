using UiPath.Platform.Rbac.Enums;

namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// Kind of request object where RBAC resource is validated
/// </summary>
public class RbacValidationRequest
{
    /// <summary>
    /// Resource type like tasks, system, augmentation
    /// </summary>
    public string ResourceType { get; set; }
    
    /// <summary>
    /// Resource key name is mandatory for entity related requests such as individual folder or queue access
    /// </summary>
    public string ResourceKeyName { get; set; }

    /// <summary>
    /// Roles required for the request
    /// </summary>
    public string[] Roles { get; set; } = Array.Empty<string>();

    /// <summary>
    /// Permissions required for the request
    /// </summary>
    public string[] Permissions { get; set; } = Array.Empty<string>();

    /// <summary>
    /// How to get the Resource Id from the request parameters
    /// </summary>
    public ResourceKeySource ResourceKeySource { get; set; }

    /// <summary>
    /// validate against all roles
    /// </summary>
    public bool CheckForAllRoles { get; set; }
}
