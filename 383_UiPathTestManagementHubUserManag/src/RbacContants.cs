namespace UiPath.TestManagementHub.UserManagement.Abstractions;

/// <summary>
/// The authorization policy names that the user management endpoints name.
/// </summary>
public static class RbacContants
{
    public const string IsAdmin = "IsAdmin";
    public const string IsAuthenticated = "IsAuthenticated";
    public const string IsOtherUser = "IsOtherUser";
}
