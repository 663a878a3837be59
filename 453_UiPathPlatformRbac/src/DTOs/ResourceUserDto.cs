using UiPath.Platform.Rbac.Enums;

namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// Resource user role for user properties
/// </summary>
public class ResourceUserDto : BaseDto
{
    /// <summary>
    /// Type of resource
    /// </summary>
    public string ResourceType { get; set; }

    /// <summary>
    /// Resource Id
    /// </summary>
    public Guid ResourceId { get; set; }

    /// <summary>
    /// UserOrGroup Id
    /// </summary>
    public Guid UserOrGroupId { get; set; }

    /// <summary>
    /// User type
    /// </summary>
    public IdentityObjectType UserType { get; set; }
}
