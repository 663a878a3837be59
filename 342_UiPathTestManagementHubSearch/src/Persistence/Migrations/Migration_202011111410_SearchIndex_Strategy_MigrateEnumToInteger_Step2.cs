/*
 * Copies each row's text Strategy into the integer Strategy_New, then makes Strategy_New NOT NULL;
 * Down maps the integers back into the text column.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Search.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(Common.Database.CustomTokenGenerator.StageTag.Development, Common.Database.CustomTokenGenerator.StageTag.Staging, Common.Database.CustomTokenGenerator.StageTag.Production)]
    [Migration(202011111410, TransactionBehavior.Default)]
    public class Migration_202011111410_SearchIndex_Strategy_MigrateEnumToInteger_Step2 : Migration
    {
        public override void Up()
        {
            // LOWER makes the match case-insensitive, so 'FromDatabase' becomes 1 and
            // 'FROMMESSAGEHISTORY' becomes 0; with no ELSE, any other text yields NULL, which the
            // NOT NULL alter below then rejects.
            Execute.Sql(@"
                UPDATE
                  [tmsrch].[SearchIndex]
                SET
                  [Strategy_New] = CASE
                    WHEN LOWER([Strategy]) = 'frommessagehistory' THEN 0
                    WHEN LOWER([Strategy]) = 'fromdatabase' THEN 1
                  END;
            ");

            Alter
                .Column("Strategy_New")
                .OnTable("SearchIndex")
                .InSchema("tmsrch")
                .AsInt32()
                .NotNullable();
        }

        public override void Down()
        {
            // On rollback the text Strategy column exists again because step three's Down
            // recreated it; 0 and 1 map back to the canonical spellings before the column is made
            // NOT NULL.
            Execute.Sql(@"
                UPDATE
                  [tmsrch].[SearchIndex]
                SET
                  [Strategy] = CASE
                    WHEN [Strategy_New] = 0 THEN 'FromMessageHistory'
                    WHEN [Strategy_New] = 1 THEN 'FromDatabase'
                END;
            ");

            Alter
                .Column("Strategy")
                .OnTable("SearchIndex")
                .InSchema("tmsrch")
                .AsString(255)
                .NotNullable();
        }
    }
}
