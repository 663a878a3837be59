namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

/// <summary>
/// No zero member exists, so a default-initialized value matches no job type.
/// </summary>
public enum MigrationJobType
{
    ImportProject = 1,
    ExportProject = 2,
}
