namespace UiPath.Platform.Rbac.Persistence.Migrations;

/// <summary>
/// Table names used by the migrations; the values are those of MigrationConfig.
/// </summary>
public static class Tables
{
    public const string Roles = MigrationConfig.TABLE_ROLES;
    public const string ResourceUserRoles = MigrationConfig.TABLE_RESOURCEUSERROLES;
}
