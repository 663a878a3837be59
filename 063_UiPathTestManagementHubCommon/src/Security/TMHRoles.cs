/*
 * Role names admin, user and licensedUser in camelCase, plus TaskCapture for a third party.
 */
namespace UiPath.TestManagementHub.Common.Security;

public static class TMHRoles
{
    public const string RoleAdmin = "admin";
    public const string RoleUser = "user";
    public const string RoleLicensedUser = "licensedUser";
    public const string ThirdPartyRoleTaskCapture = "TaskCapture";
}
