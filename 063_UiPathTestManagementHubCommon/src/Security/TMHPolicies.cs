/*
 * Authorization policy names. Most are short readable names; the two token policies are upper-case
 * snake case. Policies are found by these strings, so registering and requiring one must use the
 * same constant.
 */
namespace UiPath.TestManagementHub.Common.Security;

public static class TMHPolicies
{
    public const string TmhPolicyIsAdmin = "IsAdmin";
    public const string TmhPolicyIsLicensedUser = "IsLicensedUser";
    public const string TmhPolicyIsUser = "IsUser";
    public const string TmhPolicyIsAuthenticated = "IsAuthenticated";
    public const string TmhPolicyIsTaskCapture = "IsTaskCapture";
    public const string TmhPolicyIsOwnUser = "IsOwnUser";
    public const string TmhPolicyIsOtherUser = "IsOtherUser";
    public const string TmhPolicyAccessToken = "ACCESS_TOKEN";
    public const string TmhPolicyHostAccessToken = "HOST_ACCESS_TOKEN";
}
