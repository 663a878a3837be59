/*
 * Lets CreatedBy hold NULL in tmatt.Attachments and turns rows that store the all-zero GUID into
 * NULL; Down reverses both steps.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202010071701)]
    public class Migration_202010071701_NullableUserInfo : Migration
    {
        public override void Up()
        {
            Alter.Table("Attachments")
                .InSchema("tmatt")
                .AlterColumn("CreatedBy")
                .AsGuid()
                .Nullable();

            // Runs after the column becomes nullable, because writing NULL earlier would break the
            // old NOT NULL rule.
            Execute.Sql("update tmatt.Attachments set CreatedBy = NULL where CreatedBy = '00000000-0000-0000-0000-000000000000';");
        }

        public override void Down()
        {
            // NULLs are replaced first because the column cannot be made NOT NULL while any row
            // still holds NULL.
            Execute.Sql("update tmatt.Attachments set CreatedBy = '00000000-0000-0000-0000-000000000000' where CreatedBy IS NULL;");
            Alter.Table("Attachments")
                .InSchema("tmatt")
                .AlterColumn("CreatedBy")
                .AsGuid()
                .NotNullable();
        }
    }
}
