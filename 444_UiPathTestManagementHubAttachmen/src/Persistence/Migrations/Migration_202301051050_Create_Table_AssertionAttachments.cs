/*
 * Creates the tmatt.AssertionAttachments table, holding one file record per row keyed by
 * AssertionId and TenantId. Down removes the helper setup, both indexes and then the table. Unlike
 * AttachmentTags, no foreign key is created here, so the database does not tie AssertionId to any
 * other table.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Migration(202301051050L, TransactionBehavior.Default)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [ExcludeFromCodeCoverage]
    public class Migration_202301051050_Create_Table_AssertionAttachments : Migration
    {
        public override void Up()
        {
            Create.Table("AssertionAttachments")
                .InSchema("tmatt")
                .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
                .WithColumn("AssertionId").AsGuid().NotNullable()
                .WithColumn("Location").AsString(2048).NotNullable()
                .WithColumn("FileName").AsString().NotNullable()
                .WithColumn("FileSize").AsInt64().NotNullable()
                .WithColumn("TenantId").AsGuid().NotNullable()
                .WithColumn("Created").AsDateTime().NotNullable()
                .WithColumn("CreatedBy").AsGuid().Nullable();

            MigrationHelper.AddFastGuidForColumn(this, "tmatt", "AssertionAttachments", "Id");

            // Both indexes are non-unique single-column indexes, so several attachments may share
            // one assertion or one tenant.
            Create.Index("IX_AssertionAttachments_AssertionId").OnTable("AssertionAttachments")
                .InSchema("tmatt").OnColumn("AssertionId");

            Create.Index("IX_AssertionAttachments_TenantId").OnTable("AssertionAttachments")
                .InSchema("tmatt").OnColumn("TenantId");
        }

        public override void Down()
        {
            MigrationHelper.RemoveFastGuidForColumn(this, "tmatt", "AssertionAttachments", "Id");
            Delete.Index("IX_AssertionAttachments_AssertionId").OnTable("AssertionAttachments").InSchema("tmatt");
            Delete.Index("IX_AssertionAttachments_TenantId").OnTable("AssertionAttachments").InSchema("tmatt");
            Delete.Table("AssertionAttachments").InSchema("tmatt");
        }
    }
}
