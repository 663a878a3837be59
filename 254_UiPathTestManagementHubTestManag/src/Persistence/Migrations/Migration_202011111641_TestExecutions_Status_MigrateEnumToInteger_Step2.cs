/*
 * Copies each string Status into the integer Status_New, then makes Status_New NOT NULL; Down maps
 * the integers back into the string column.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111641)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111641_TestExecutions_Status_MigrateEnumToInteger_Step2 : Migration
    {
        public override void Up()
        {
            // The five states map in order from 1 to 5 and are matched case-insensitively, so
            // 'Cancelling' becomes 3 and 'Cancelled' becomes 5. Any other value leaves NULL,
            // because the CASE has no ELSE, and the NOT NULL alter below then fails.
            this.Execute.Sql(@"
                UPDATE
                  [tmcore].[TestExecutions]
                SET
                  [Status_New] = CASE
                    WHEN LOWER([Status]) = 'pending' THEN 1
                    WHEN LOWER([Status]) = 'running' THEN 2
                    WHEN LOWER([Status]) = 'cancelling' THEN 3
                    WHEN LOWER([Status]) = 'finished' THEN 4
                    WHEN LOWER([Status]) = 'cancelled' THEN 5
                  END;
            ");
            this.Alter.Column("Status_New").OnTable("TestExecutions").InSchema("tmcore").AsInt32().NotNullable();
        }

        public override void Down()
        {
            // Down restores PascalCase spellings, for example 4 becomes 'Finished'. It runs after
            // Step3's Down has recreated Status as a nullable string, and the alter below then
            // makes that column NOT NULL.
            this.Execute.Sql(@"
                UPDATE
                  [tmcore].[TestExecutions]
                SET
                  [Status] = CASE
                    WHEN [Status_New] = 1 THEN 'Pending'
                    WHEN [Status_New] = 2 THEN 'Running'
                    WHEN [Status_New] = 3 THEN 'Cancelling'
                    WHEN [Status_New] = 4 THEN 'Finished'
                    WHEN [Status_New] = 5 THEN 'Cancelled'
                END;
            ");
            this.Alter.Column("Status").OnTable("TestExecutions").InSchema("tmcore").AsString(255).NotNullable();
        }
    }
}
