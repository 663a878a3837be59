/*
 * Renames Source_New to Source, the name step 3 freed; Down renames it back first so step 3's Down
 * can recreate the text Source column without a name clash.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111210)]
    public class Migration_202011111210_Attachments_Source_MigrateEnumToInteger_Step4 : Migration
    {
        public override void Up()
        {
            Rename
                .Column("Source_New")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .To("Source");
        }

        public override void Down()
        {
            Rename
                .Column("Source")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .To("Source_New");
        }
    }
}
