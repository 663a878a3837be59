namespace UiPath.TestManagementHub.ProjectMigration.Abstractions;

/// <summary>
/// Constants of the hub that the project migration's database migrations name.
/// </summary>
public static class TestManagementHubConsts
{
    /// <summary>
    /// The tags the migration runner selects migrations by (the hub's shared values).
    /// </summary>
    public static class MigrationTags
    {
        public const string V1 = UiPath.TestManagementHub.MigrationTags.V1;
        public const string Development = UiPath.TestManagementHub.MigrationTags.Development;
        public const string Staging = UiPath.TestManagementHub.MigrationTags.Staging;
        public const string Production = UiPath.TestManagementHub.MigrationTags.Production;
    }
}
