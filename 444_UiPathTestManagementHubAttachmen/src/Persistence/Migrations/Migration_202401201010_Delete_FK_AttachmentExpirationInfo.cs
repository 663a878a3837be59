/*
 * Removes the foreign key from AttachmentsExpirationInfo.AttachmentId to Attachments.Id, so
 * expiration rows are no longer checked against existing attachments; Down puts the key back.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations;

[Migration(202401201010L, TransactionBehavior.Default)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[ExcludeFromCodeCoverage]
public class Migration_202401201010_Delete_FK_AttachmentExpirationInfo : Migration
{
    /// <summary>
    /// Used in both directions so that the key Down recreates carries the same name that Up
    /// deletes.
    /// </summary>
    private const string _fkName = "FK_AttachmentsExpirationInfo_AttachmentId_Attachments_Id";

    public override void Up()
    {
        Delete.ForeignKey(_fkName)
            .OnTable("AttachmentsExpirationInfo")
            .InSchema("tmatt");
    }

    public override void Down()
    {
        MigrationHelper.CreateFk(this, "tmatt",
            _fkName,
            "AttachmentsExpirationInfo", "AttachmentId", "Attachments", "Id");
    }
}
