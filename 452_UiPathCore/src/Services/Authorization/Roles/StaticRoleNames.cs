/*
 * Constant names for built-in roles. The host and tenant admin roles share the string
 * Administrator, so the name alone does not tell host from tenant.
 */
namespace UiPath.Core.Services.Authorization.Roles
{
    public static class StaticRoleNames
    {
        public static class Host
        {
            public const string Admin = "Administrator";
        }

        public static class Tenants
        {
            public const string Admin = "Administrator";

            public const string Robot = "Robot";
        }
    }
}
