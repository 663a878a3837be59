/*
 * Permission name constants; the dotted names place Tenants and Users under Pages.
 */
namespace UiPath.Authorization
{
    public static class PermissionNames
    {
        public const string Pages = "Pages";

        public const string Pages_Tenants = "Pages.Tenants";
        public const string Pages_Users = "Pages.Users";
    }
}
