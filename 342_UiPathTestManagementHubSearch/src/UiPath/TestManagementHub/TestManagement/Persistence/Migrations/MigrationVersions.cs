namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Versions that migrations are tagged with, by name.
/// </summary>
public enum MigrationVersions
{
    V1
}
