/*
 * Creates tmatt.AttachmentsExpirationInfo, with one row per attachment expiry holding its project
 * and tenant, linked to Attachments by a foreign key. Down drops the index, then the helper setup,
 * then the table.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations;

[Migration(202312271001L, TransactionBehavior.Default)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[ExcludeFromCodeCoverage]
public class Migration_202312271001_Create_Table_AttachmentExpirationInfo : Migration
{
    /// <summary>
    /// Shared by Up and Down so that the index Down drops is exactly the one Up created.
    /// </summary>
    private readonly string _indexName = "IX_AttachmentsExpirationInfo_ExpirationTimestamp";

    public override void Up()
    {
        Create.Table("AttachmentsExpirationInfo")
            .InSchema("tmatt")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("AttachmentId").AsGuid().NotNullable()
            .WithColumn("ExpirationTimestamp").AsDateTime2().NotNullable()
            .WithColumn("ProjectId").AsGuid().NotNullable()
            .WithColumn("TenantId").AsGuid().NotNullable();

        MigrationHelper.AddFastGuidForColumn(this, "tmatt",
            "AttachmentsExpirationInfo", "Id");

        MigrationHelper.CreateFk(this, "tmatt", string.Empty,
            "AttachmentsExpirationInfo", "AttachmentId", "Attachments", "Id");

        // An ascending index on the expiry time lets queries find rows whose ExpirationTimestamp
        // falls before a given moment without scanning the whole table.
        Create.Index(_indexName)
            .OnTable("AttachmentsExpirationInfo")
            .InSchema("tmatt")
            .OnColumn("ExpirationTimestamp").Ascending();
    }

    public override void Down()
    {
        Delete
            .Index(_indexName)
            .OnTable("AttachmentsExpirationInfo")
            .InSchema("tmatt");

        MigrationHelper.RemoveFastGuidForColumn(this, "tmatt",
            "AttachmentsExpirationInfo", "Id");

        Delete.Table("AttachmentsExpirationInfo")
            .InSchema("tmatt");
    }
}
