namespace UiPath.Orchestrator.TenantMigrations.Helpers;

/// <summary>
/// Tables of the "dbo" schema that a tenant move leaves alone: they hold the database's own state,
/// not a tenant's data.
/// </summary>
public static class ExcludedDatabaseTables
{
    public static IEnumerable<string> GetTenantMigrationExcludedTables() => new[]
    {
        "[dbo].[__MigrationHistory]"
    };
}
