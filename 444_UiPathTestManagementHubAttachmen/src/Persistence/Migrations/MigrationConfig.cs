/*
 * Names the database schema, tables and columns of the attachment store as compile-time constants.
 * The scheduler setup uses Schema and TableBackgroundTasks to place its task table.
 */
namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations;

public static class MigrationConfig
{
    /// <summary>
    /// Changing this value also moves the scheduler's task table, which is registered with it.
    /// </summary>
    public const string Schema = "tmatt";

    public const string TableAttachments = "Attachments";
    public const string TableAssertionAttachments = "AssertionAttachments";
    public const string TableAttachmentTags = "AttachmentTags";
    public const string TableBackgroundTasks = "BackgroundTasks";
    public const string TableAttachmentsExpirationInfo = "AttachmentsExpirationInfo";

    public const string ColumnId = "Id";
    public const string ColumnAssertionId = "AssertionId";
    public const string ColumnObjectId = "ObjectId";
    public const string ColumnProjectId = "ProjectId";
    public const string ColumnTenantId = "TenantId";
    public const string ColumnFileName = "FileName";
    public const string ColumnFileSize = "FileSize";
    public const string ColumnLocation = "Location";
    public const string ColumnAttachmentId = "AttachmentId";
    public const string ColumnTag = "Tag";
    public const string ColumnCreated = "Created";
    public const string ColumnCreatedBy = "CreatedBy";
    /// <summary>
    /// Because these are const, their values are copied into referencing assemblies at compile
    /// time, so a change requires rebuilding those assemblies.
    /// </summary>
    public const string ColumnExpirationTimestamp = "ExpirationTimestamp";
}
