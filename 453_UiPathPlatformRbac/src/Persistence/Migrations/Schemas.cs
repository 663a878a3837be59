namespace UiPath.Platform.Rbac.Persistence.Migrations;

/// <summary>
/// Schema names used by the migrations; the values are those of MigrationConfig.
/// </summary>
public static class Schemas
{
    public const string Default = MigrationConfig.SCHEMA;
    public const string Rbac = MigrationConfig.SCHEMA;
}
