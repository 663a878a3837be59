/*
 * Fills the integer SyncStatus_New column, created by Migration_202011111352, from the old string
 * SyncStatus values on Defects and then makes it non-nullable. Down writes the strings back from
 * the integers.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111353)]
    public class Migration_202011111353_Defects_SyncStatus_MigrateEnumToInteger_Step2 : Migration
    {
        public override void Up()
        {
            // second migration in the string-to-int transition of the "SyncStatus" table column
            // NOTE: continued from the "Migration_202011111352_Defects_SyncStatus_MigrateEnumToInteger_Step1" migration

            Execute.Sql(
                $@"
                UPDATE
                  [tmjira].[Defects]
                SET
                  [SyncStatus_New] = CASE
                    WHEN LOWER([SyncStatus]) = 'none' THEN {(int)SyncStatus.None}
                    WHEN LOWER([SyncStatus]) = 'success' THEN {(int)SyncStatus.Success}
                    WHEN LOWER([SyncStatus]) = 'failed' THEN {(int)SyncStatus.Failed}
                  END;
            ");

            // after updating the new column with converted data, update its "nullable" specification
            Alter.Column("SyncStatus_New")
                .OnTable("Defects")
                .InSchema("tmjira")
                .AsInt32()
                .NotNullable();

            // NOTE: continued in the "Migration_202011111354_Defects_SyncStatus_MigrateEnumToInteger_Step3" migration
        }

        public override void Down()
        {
            // Only SyncStatus is rewritten here; SyncStatus_New stays until Migration_202011111352
            // drops it in its own Down.
            Execute.Sql(
                $@"
                UPDATE
                  [tmjira].[Defects]
                SET
                  [SyncStatus] = CASE
                    WHEN [SyncStatus_New] = {(int)SyncStatus.None} THEN 'None'
                    WHEN [SyncStatus_New] = {(int)SyncStatus.Success} THEN 'Success'
                    WHEN [SyncStatus_New] = {(int)SyncStatus.Failed} THEN 'Failed'
                END;
            ");

            // AsString(255) gives the column a length of 255. If the CASE above left a NULL for an
            // integer it did not recognise, this change fails.
            Alter.Column("SyncStatus")
                .OnTable("Defects")
                .InSchema("tmjira")
                .AsString(255)
                .NotNullable();
        }
    }
}
