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
    ProjectPackage =5
}
