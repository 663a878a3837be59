/*
 * Copies each string Result into the integer Result_New, then makes Result_New NOT NULL; Down maps
 * the integers back into the string column.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111541)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111541_TestCaseLogs_Result_MigrateEnumToInteger_Step2 : Migration
    {
        public override void Up()
        {
            // Unlike the other enum columns, this mapping starts at 0 with 'none'. For example,
            // 'Passed' lowercases to 'passed' and becomes 1. Any value other than none, passed or
            // failed leaves NULL, and the NOT NULL alter then fails.
            this.Execute.Sql(@"
                UPDATE
                  [tmcore].[TestCaseLogs]
                SET
                  [Result_New] = CASE
                    WHEN LOWER([Result]) = 'none' THEN 0
                    WHEN LOWER([Result]) = 'passed' THEN 1
                    WHEN LOWER([Result]) = 'failed' THEN 2
                  END;
            ");
            this.Alter.Column("Result_New").OnTable("TestCaseLogs").InSchema("tmcore").AsInt32().NotNullable();
        }

        public override void Down()
        {
            // It runs after Step3's Down has recreated Result as a nullable string, and the alter
            // below then makes that column NOT NULL again.
            this.Execute.Sql(@"
                UPDATE
                  [tmcore].[TestCaseLogs]
                SET
                  [Result] = CASE
                    WHEN [Result_New] = 0 THEN 'None'
                    WHEN [Result_New] = 1 THEN 'Passed'
                    WHEN [Result_New] = 2 THEN 'Failed'
                END;
            ");
            this.Alter.Column("Result").OnTable("TestCaseLogs").InSchema("tmcore").AsString(255).NotNullable();
        }
    }
}
