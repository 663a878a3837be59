namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

/// <summary>
/// Kind of file stored as a migration attachment; values are persisted numbers, so existing ones
/// must not be renumbered.
/// </summary>
public enum MigrationAttachmentType
{
    None = 0,
    Chunk = 1,
    ObjectJson = 2,
    ObjectAttachment = 3,
    ManifestJson = 4,
    ProjectPackage =5,
    // the types that the migration steps store and look up
    File = 6,
    ManagedFile = 7,
    ExportPackage = 8,
    ProjectExport = 9,
    StepLog = 10,
    TestCaseLog = 11,
    TestSetExecution = 12
}
