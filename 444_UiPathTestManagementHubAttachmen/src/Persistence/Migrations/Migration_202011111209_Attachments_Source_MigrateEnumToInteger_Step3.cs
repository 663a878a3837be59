/*
 * Drops the text Source column after step 2 has moved its values into Source_New.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111209)]
    public class Migration_202011111209_Attachments_Source_MigrateEnumToInteger_Step3 : Migration
    {
        public override void Up()
        {
            Delete
                .Column("Source")
                .FromTable("Attachments")
                .InSchema("tmatt");
        }

        public override void Down()
        {
            // Comes back nullable and empty; step 2's Down fills it from Source_New and then makes
            // it NOT NULL.
            Create
                .Column("Source")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .AsString(255)
                .Nullable();
        }
    }
}
