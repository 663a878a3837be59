/*
 * First of four steps replacing the text Source column with an integer one: adds Source_New, which
 * step 2 fills, then steps 3 and 4 drop Source and rename Source_New to it.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111200)]
    public class Migration_202011111200_Attachments_Source_MigrateEnumToInteger_Step1 : Migration
    {
        public override void Up()
        {
            // Nullable until step 2 gives every existing row a value.
            Create
                .Column("Source_New")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .AsInt32()
                .Nullable();
        }

        public override void Down()
        {
            Delete
                .Column("Source_New")
                .FromTable("Attachments")
                .InSchema("tmatt");
        }
    }
}
