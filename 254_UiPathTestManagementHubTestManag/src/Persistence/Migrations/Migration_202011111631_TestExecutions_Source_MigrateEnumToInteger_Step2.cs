/*
 * Copies each string Source into the integer Source_New, then makes Source_New NOT NULL; Down maps
 * the integers back into the string column.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111631)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111631_TestExecutions_Source_MigrateEnumToInteger_Step2 : Migration
    {
        public override void Up()
        {
            // The match is case-insensitive, so 'TestManager' becomes 1 and 'Orchestrator' becomes
            // 2. Any other value leaves NULL, because the CASE has no ELSE, and the NOT NULL alter
            // below then fails.
            this.Execute.Sql(@"
                UPDATE
                  [tmcore].[TestExecutions]
                SET
                  [Source_New] = CASE
                    WHEN LOWER([Source]) = 'testmanager' THEN 1
                    WHEN LOWER([Source]) = 'orchestrator' THEN 2
                  END;
            ");
            this.Alter.Column("Source_New").OnTable("TestExecutions").InSchema("tmcore").AsInt32().NotNullable();
        }

        public override void Down()
        {
            // It runs after Step3's Down has recreated Source as a nullable string, which the
            // alter below then makes NOT NULL.
            this.Execute.Sql(@"
                UPDATE
                  [tmcore].[TestExecutions]
                SET
                  [Source] = CASE
                    WHEN [Source_New] = 1 THEN 'TestManager'
                    WHEN [Source_New] = 2 THEN 'Orchestrator'
                END;
            ");
            this.Alter.Column("Source").OnTable("TestExecutions").InSchema("tmcore").AsString(255).NotNullable();
        }
    }
}
