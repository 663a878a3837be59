namespace UiPath.TestManagementHub.Common.Authorization;

/// <summary>
/// Names of the UI authorization policies, given to UiAuthorize through nameof.
/// </summary>
public enum AuthorizationPermissions
{
    IsUser
}
