/*
 * Holds the schema, table and column names that entity mapping attributes such as [Table] and
 * [Column] use for the rbac schema. Roles, ResourceUserRoles and RolePermissions each get a block.
 * Columns shared by several tables are defined once at the bottom and aliased in each block, so
 * renaming one there renames it in every table that uses the alias. These are compile-time
 * constants, so a change reaches other assemblies only when they are rebuilt.
 */
namespace UiPath.Platform.Rbac.Persistence.Migrations;

public static class MigrationConfig
{
    public const string SCHEMA = "rbac";

    public const string TABLE_ROLES = "Roles";
    public const string TABLE_ROLES_COLUMN_ID = "Id";
    public const string TABLE_ROLES_COLUMN_NAME = "Name";
    public const string TABLE_ROLES_COLUMN_DESCRIPTION = "Description";
    /// <summary>
    /// These aliases point at constants declared further down, which C# allows because const values
    /// are resolved regardless of declaration order.
    /// </summary>
    public const string TABLE_ROLES_COLUMN_TENANT_ID = COLUMN_TENANT_ID;
    public const string TABLE_ROLES_COLUMN_CREATED = COLUMN_CREATED;
    public const string TABLE_ROLES_COLUMN_CREATED_BY = COLUMN_CREATED_BY;
    public const string TABLE_ROLES_COLUMN_UPDATED = COLUMN_UPDATED;
    public const string TABLE_ROLES_COLUMN_UPDATED_BY = COLUMN_UPDATED_BY;
    public const string TABLE_ROLES_COLUMN_IS_DELETED = COLUMN_IS_DELETED;
    public const string TABLE_ROLES_COLUMN_DELETED = COLUMN_DELETED;
    public const string TABLE_ROLES_COLUMN_DELETED_BY = COLUMN_DELETED_BY;
    public const string TABLE_ROLES_COLUMN_IS_STATIC = "IsStatic";
    public const string TABLE_ROLES_COLUMN_RESOURCE_TYPE = "ResourceType";

    public const string TABLE_RESOURCEUSERROLES = "ResourceUserRoles";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_ID = "Id";
    /// <summary>
    /// Shares the Roles column name, so both tables keep one spelling of ResourceType.
    /// </summary>
    public const string TABLE_RESOURCEUSERROLES_COLUMN_RESOURCE_TYPE = TABLE_ROLES_COLUMN_RESOURCE_TYPE;
    public const string TABLE_RESOURCEUSERROLES_COLUMN_USER_TYPE = "UserType";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_RESOURCE_ID = "ResourceId";
    /// <summary>
    /// The constant name is shorter than its value, but the mapped column is UserOrGroupId.
    /// </summary>
    public const string TABLE_RESOURCEUSERROLES_COLUMN_USER_GROUP_ID = "UserOrGroupId";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_ROLE_ID = "RoleId";
    public const string TABLE_RESOURCEUSERROLES_COLUMN_CREATED = COLUMN_CREATED;
    public const string TABLE_RESOURCEUSERROLES_COLUMN_CREATED_BY = COLUMN_CREATED_BY;
    public const string TABLE_RESOURCEUSERROLES_COLUMN_UPDATED = COLUMN_UPDATED;
    public const string TABLE_RESOURCEUSERROLES_COLUMN_UPDATED_BY = COLUMN_UPDATED_BY;
    /// <summary>
    /// These three map the soft-delete columns; unlike their neighbours, their names leave out
    /// COLUMN_.
    /// </summary>
    public const string TABLE_RESOURCEUSERROLES_IS_DELETED = COLUMN_IS_DELETED;
    public const string TABLE_RESOURCEUSERROLES_DELETED = COLUMN_DELETED;
    public const string TABLE_RESOURCEUSERROLES_DELETED_BY = COLUMN_DELETED_BY;
    public const string TABLE_RESOURCEUSERROLES_COLUMN_TENANT_ID = COLUMN_TENANT_ID;

    public const string TABLE_ROLE_PERMISSIONS = "RolePermissions";
    /// <summary>
    /// Resolves to "Id" through the Roles constant, so a rename there also moves this column.
    /// </summary>
    public const string TABLE_ROLE_PERMISSIONS_COLUMN_ID = TABLE_ROLES_COLUMN_ID;
    public const string TABLE_ROLE_PERMISSIONS_COLUMN_PERMISSION = "Permission";
    public const string TABLE_ROLE_PERMISSIONS_COLUMN_ROLE_ID = "RoleId";

    /// <summary>
    /// Shared column names that the per-table constants alias.
    /// </summary>
    public const string COLUMN_TENANT_ID = "TenantId";
    public const string COLUMN_CREATED = "Created";
    public const string COLUMN_CREATED_BY = "CreatedBy";
    public const string COLUMN_UPDATED = "Updated";
    public const string COLUMN_UPDATED_BY = "UpdatedBy";
    public const string COLUMN_IS_DELETED = "IsDeleted";
    public const string COLUMN_DELETED = "Deleted";
    public const string COLUMN_DELETED_BY = "DeletedBy";
}
