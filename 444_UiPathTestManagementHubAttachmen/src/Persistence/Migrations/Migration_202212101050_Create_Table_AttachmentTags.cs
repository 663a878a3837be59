/*
 * Creates the tmatt.AttachmentTags table, tying each tag row to an Attachments row through a
 * foreign key on AttachmentId, and drops it again in Down. Up creates the table before the helper
 * calls and indexes that refer to it, so that order must be kept.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations;

[Migration(202212101050L, TransactionBehavior.Default)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[ExcludeFromCodeCoverage]
public class Migration_202212101050_Create_Table_AttachmentTags : Migration
{
    public override void Up()
    {
        Create.Table("AttachmentTags")
            .InSchema("tmatt")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("AttachmentId").AsGuid().NotNullable()
            .WithColumn("Tag").AsString().NotNullable()
            .WithColumn("TenantId").AsGuid().NotNullable();

        MigrationHelper.AddFastGuidForColumn(this, "tmatt", "AttachmentTags", "Id");
        MigrationHelper.CreateFk(this, "tmatt", string.Empty, "AttachmentTags", "AttachmentId", "Attachments", "Id");

        // Composite index with AttachmentId leading, so it serves lookups by attachment alone as
        // well as by attachment and tag. It is not unique, so it does not stop one attachment
        // holding the same tag twice.
        Create.Index("IX_AttachmentTags_AttachmentId_Tag").OnTable("AttachmentTags")
            .InSchema("tmatt").OnColumn("AttachmentId").Ascending()
            .OnColumn("Tag").Ascending();

        Create.Index("IX_AttachmentTags_TenantId").OnTable("AttachmentTags")
            .InSchema("tmatt").OnColumn("TenantId");
    }

    public override void Down()
    {
        MigrationHelper.RemoveFastGuidForColumn(this, "tmatt", "AttachmentTags", "Id");
        Delete.Index("IX_AttachmentTags_AttachmentId_Tag").OnTable("AttachmentTags").InSchema("tmatt");
        Delete.Index("IX_AttachmentTags_TenantId").OnTable("AttachmentTags").InSchema("tmatt");
        Delete.Table("AttachmentTags").InSchema("tmatt");
    }
}
