/*
 * Schema and table names fed into the Table attributes on RoleEntity and ResourceUserRoleEntity.
 */
namespace UiPath.Platform.Rbac;

public static class RbacConstants
{
	// DB
	public const string DB_SCHEMA = "rbac";

	public const string TABLE_ROLES = "Roles";

    public const string TABLE_RESOURCE_USER_ROLES = "ResourceUserRoles";
}
