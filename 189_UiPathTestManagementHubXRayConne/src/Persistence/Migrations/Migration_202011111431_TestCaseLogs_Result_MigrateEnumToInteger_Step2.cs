/*
 * Step 2 fills Result_New from the text Result column and then makes it NOT NULL. Down writes the
 * text values back from the integers into Result.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111431)]
    public class Migration_202011111431_TestCaseLogs_Result_MigrateEnumToInteger_Step2 : Migration
    {
        public override void Up()
        {
            // LOWER makes the match case-insensitive, so 'Passed' and 'PASSED' both become 1. Any
            // other text yields NULL because the CASE has no ELSE, and the NOT NULL change below
            // then fails.
            Execute.Sql(@"
                UPDATE
                  [tmxray].[TestCaseLogs]
                SET
                  [Result_New] = CASE
                    WHEN LOWER([Result]) = 'none' THEN 0
                    WHEN LOWER([Result]) = 'passed' THEN 1
                    WHEN LOWER([Result]) = 'failed' THEN 2
                  END;
            ");

            // This must follow the UPDATE so that every row already holds a value when the
            // constraint is applied.
            Alter.Column("Result_New").OnTable("TestCaseLogs").InSchema("tmxray")
                .AsInt32().NotNullable();
        }

        public override void Down()
        {
            // Down writes capitalized names, for example 2 becomes 'Failed'. It runs after Step
            // 3's Down has recreated Result as empty nullable text.
            Execute.Sql(@"
                UPDATE
                  [tmxray].[TestCaseLogs]
                SET
                  [Result] = CASE
                    WHEN [Result_New] = 0 THEN 'None'
                    WHEN [Result_New] = 1 THEN 'Passed'
                    WHEN [Result_New] = 2 THEN 'Failed'
                END;
            ");

            // Once every row is refilled, Result is tightened back from nullable to NOT NULL text
            // of length 255.
            Alter.Column("Result").OnTable("TestCaseLogs").InSchema("tmxray")
                .AsString(255).NotNullable();
        }
    }
}
