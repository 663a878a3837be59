/*
 * Holds the schema, table and column names of the two RBAC tables as compile-time constants, so
 * migration code can name database objects without repeating string literals. The values match the
 * Table and Column attributes on the domain entities and the names in RbacConstants; renaming one
 * side without the other would leave the mapped entities and the migrated tables disagreeing.
 */
namespace UiPath.Platform.Rbac.Persistance.Migrations;

public static class MigrationConfig
{
    /// <summary>
    /// Same value as RbacConstants.DB_SCHEMA, which the entity Table attributes use.
    /// </summary>
    public const string SCHEMA = "rbac";

    /// <summary>
    /// Matches RbacConstants.TABLE_ROLES, the table RoleEntity is mapped to.
    /// </summary>
    public const string TABLE_ROLES = "Roles";
    public const string TABLE_ROLES_COLUMN_ID = "Id";
    public const string TABLE_ROLES_COLUMN_NAME = "Name";
    public const string TABLE_ROLES_COLUMN_DESCRIPTION = "Description";
    public const string TABLE_ROLES_COLUMN_TENANT_ID = "TenantId";
    public const string TABLE_ROLES_COLUMN_CREATED = "Created";
    public const string TABLE_ROLES_COLUMN_CREATED_BY = "CreatedBy";
    public const string TABLE_ROLES_COLUMN_UPDATED = "Updated";
    public const string TABLE_ROLES_COLUMN_UPDATED_BY = "UpdatedBy";
    public const string TABLE_ROLES_COLUMN_IS_DELETED = "IsDeleted";
    public const string TABLE_ROLES_COLUMN_DELETED = "Deleted";
    public const string TABLE_ROLES_COLUMN_DELETED_BY = "DeletedBy";

    /// <summary>
    /// These values mirror the Column attributes on ResourceUserRoleEntity and on BaseEntity, which
    /// supplies the audit and soft-delete columns.
    /// </summary>
    public const string TABLE_RESOURCEUSERROLES = "ResourceUserRoles";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_ID = "Id";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_RESOURCE_TYPE = "ResourceType";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_USER_TYPE = "UserType";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_RESOURCE_ID = "ResourceId";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_USER_GROUP_ID = "UserOrGroupId";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_ROLE_ID = "RoleId";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_CREATED = "Created";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_CREATED_BY = "CreatedBy";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_UPDATED = "Updated";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_UPDATED_BY = "UpdatedBy";
    public const string TABLE_RESOURCEUSERROLES_IS_DELETED = "IsDeleted";
    public const string TABLE_RESOURCEUSERROLES_DELETED = "Deleted";
    public const string TABLE_RESOURCEUSERROLES_DELETED_BY = "DeletedBy";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_TENANT_ID = "TenantId";
}
