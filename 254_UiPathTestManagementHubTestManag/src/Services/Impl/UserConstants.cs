using UiPath.Platform.Rbac.Enums;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// The tenant's Everyone group is a group, as the migration that gives it the Project Creator role
/// stores it.
/// </summary>
public static class UserConstants
{
    public const IdentityObjectType EveryoneUserObjectType = IdentityObjectType.Group;
}
