namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

/// <summary>
/// No zero member exists, so a default-initialized value matches no job type.
/// </summary>
public enum MigrationJobType
{
    ImportProject = 1,
    ExportProject = 2,
    // other names the migration code gives the same kinds
    Import = ImportProject,
    ProjectImport = ImportProject,
    Export = ExportProject,
    ProjectExport = ExportProject,
}
