namespace UiPath.Platform.Rbac.Persistence.Migrations;

/// <summary>
/// Column names used by the migrations; the values are those of MigrationConfig.
/// </summary>
public static class Columns
{
    public const string ID = MigrationConfig.TABLE_ROLES_COLUMN_ID;
    public const string Name = MigrationConfig.TABLE_ROLES_COLUMN_NAME;
    public const string Description = MigrationConfig.TABLE_ROLES_COLUMN_DESCRIPTION;
    public const string ResourceType = MigrationConfig.TABLE_ROLES_COLUMN_RESOURCE_TYPE;
    public const string ResourceId = MigrationConfig.TABLE_RESOURCEUSERROLES_COLUMN_RESOURCE_ID;
    public const string UserOrGroupId = MigrationConfig.TABLE_RESOURCEUSERROLES_COLUMN_USER_GROUP_ID;
    public const string UserType = MigrationConfig.TABLE_RESOURCEUSERROLES_COLUMN_USER_TYPE;
    public const string RoleId = MigrationConfig.TABLE_RESOURCEUSERROLES_COLUMN_ROLE_ID;
    public const string TenantId = MigrationConfig.COLUMN_TENANT_ID;
    public const string Created = MigrationConfig.COLUMN_CREATED;
    public const string CreatedBy = MigrationConfig.COLUMN_CREATED_BY;
    public const string Updated = MigrationConfig.COLUMN_UPDATED;
    public const string UpdatedBy = MigrationConfig.COLUMN_UPDATED_BY;
    public const string IsDeleted = MigrationConfig.COLUMN_IS_DELETED;
    public const string Deleted = MigrationConfig.COLUMN_DELETED;
    public const string DeletedBy = MigrationConfig.COLUMN_DELETED_BY;
}
