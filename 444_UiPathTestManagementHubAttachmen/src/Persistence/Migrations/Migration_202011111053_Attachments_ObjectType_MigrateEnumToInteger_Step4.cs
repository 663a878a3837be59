/*
 * Renames ObjectType_New to ObjectType, the name step 3 freed.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111053)]
    public class Migration_202011111053_Attachments_ObjectType_MigrateEnumToInteger_Step4 : Migration
    {
        public override void Up()
        {
            Rename
                .Column("ObjectType_New")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .To("ObjectType");
        }

        public override void Down()
        {
            // Gives back the ObjectType_New name first, so step 3's Down can recreate a text
            // ObjectType without a name clash.
            Rename
                .Column("ObjectType")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .To("ObjectType_New");
        }
    }
}
