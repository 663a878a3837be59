namespace UiPath.TestManagementHub;

/// <summary>
/// Tag values that the database migrations carry: the schema version and the hosting environments
/// a migration runs in (the migration runner selects migrations by these tags).
/// </summary>
public static class MigrationTags
{
    public const string V1 = "V1";
    public const string Development = "Development";
    public const string Staging = "Staging";
    public const string Production = "Production";
}
