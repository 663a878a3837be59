/*
 * Step 2 fills SyncStatus_New from the text SyncStatus column and then makes it NOT NULL. Down
 * writes the text values back into SyncStatus.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111441)]
    public class Migration_202011111441_TestExecutions_SyncStatus_MigrateEnumToInteger_Step2 : Migration
    {
        public override void Up()
        {
            // LOWER makes the match case-insensitive, so 'Success' and 'SUCCESS' both become 1.
            // Any other text yields NULL because the CASE has no ELSE, and the NOT NULL change
            // below then fails.
            Execute.Sql(@"
                UPDATE
                  [tmxray].[TestExecutions]
                SET
                  [SyncStatus_New] = CASE
                    WHEN LOWER([SyncStatus]) = 'none' THEN 0
                    WHEN LOWER([SyncStatus]) = 'success' THEN 1
                    WHEN LOWER([SyncStatus]) = 'failed' THEN 2
                  END;
            ");

            // This must follow the UPDATE so that every row already holds a value when the
            // constraint is applied.
            Alter.Column("SyncStatus_New").OnTable("TestExecutions").InSchema("tmxray")
                .AsInt32().NotNullable();
        }

        public override void Down()
        {
            // Down writes capitalized names, for example 1 becomes 'Success'. It runs after Step
            // 3's Down has recreated SyncStatus as empty nullable text.
            Execute.Sql(@"
                UPDATE
                  [tmxray].[TestExecutions]
                SET
                  [SyncStatus] = CASE
                    WHEN [SyncStatus_New] = 0 THEN 'None'
                    WHEN [SyncStatus_New] = 1 THEN 'Success'
                    WHEN [SyncStatus_New] = 2 THEN 'Failed'
                END;
            ");

            // Once every row is refilled, SyncStatus is tightened back from nullable to NOT NULL
            // text of length 255.
            Alter.Column("SyncStatus").OnTable("TestExecutions").InSchema("tmxray")
                .AsString(255).NotNullable();
        }
    }
}
