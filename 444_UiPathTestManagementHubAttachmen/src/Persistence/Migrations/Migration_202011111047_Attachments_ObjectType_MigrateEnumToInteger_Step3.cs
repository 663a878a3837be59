/*
 * Drops the text ObjectType column once step 2 has copied its values into ObjectType_New.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111047)]
    public class Migration_202011111047_Attachments_ObjectType_MigrateEnumToInteger_Step3 : Migration
    {
        public override void Up()
        {
            Delete
                .Column("ObjectType")
                .FromTable("Attachments")
                .InSchema("tmatt");
        }

        public override void Down()
        {
            // Recreated nullable because it starts empty; step 2's Down refills it and then makes
            // it NOT NULL.
            Create
                .Column("ObjectType")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .AsString(255)
                .Nullable();
        }
    }
}
