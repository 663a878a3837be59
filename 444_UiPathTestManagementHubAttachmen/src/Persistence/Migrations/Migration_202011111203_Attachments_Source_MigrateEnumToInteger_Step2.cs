/*
 * Copies each row's text Source into Source_New as an integer, then requires it to be set; Down
 * turns the integers back into text.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111203)]
    public class Migration_202011111203_Attachments_Source_MigrateEnumToInteger_Step2 : Migration
    {
        public override void Up()
        {
            // LOWER makes matching case-blind: 'UserBased' or 'userbased' both store 2. Any other
            // text gets NULL, since the CASE has no ELSE, and the NOT NULL change below would then
            // fail.
            var rawSql = @"
                UPDATE
                  [tmatt].[Attachments]
                SET
                  [Source_New] = CASE
                    WHEN Lower([Source]) = 'taskcapture' THEN 1
                    WHEN Lower([Source]) = 'userbased' THEN 2
                  END;
            ";

            Execute.Sql(rawSql);

            Alter
                .Column("Source_New")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .AsInt32()
                .NotNullable();
        }

        public override void Down()
        {
            // Writes 'TaskCapture' and 'UserBased' in this casing, whatever casing the rows held
            // before step 2.
            var rawSql = @"
                UPDATE
                  [tmatt].[Attachments]
                SET
                  [Source] = CASE
                    WHEN [Source_New] = 1 THEN 'TaskCapture'
                    WHEN [Source_New] = 2 THEN 'UserBased'
                END;
            ";

            Execute.Sql(rawSql);

            // Source was recreated nullable by step 3's Down; it is tightened here once refilled.
            Alter
                .Column("Source")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .AsString(255)
                .NotNullable();
        }
    }
}
