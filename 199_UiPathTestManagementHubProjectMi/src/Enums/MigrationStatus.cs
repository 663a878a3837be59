namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

/// <summary>
/// Outcome recorded per step or object in the migration logs.
/// </summary>
public enum MigrationStatus
{
    None = 0,
    Started = 1,
    Imported = 2,
    Skipped = 3,
    Failed = 4,
    Finished = 5
}
