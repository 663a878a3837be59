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
    ManagedFile = 7,
    ExportPackage = 8,
    ProjectExport = 9,
    StepLog = 10,
    TestCaseLog = 11,
    TestSetExecution = 12,
    /// <summary>
    /// A json file at the package's root, other than the manifest.
    /// </summary>
    Json = 13,
    // other names the migration code gives the same kinds
    Other = None,
    Manifest = ManifestJson,
    Entity = ObjectJson,
    Attachment = ObjectAttachment,
    File = ObjectAttachment
}
