/*
 * Renames tmjira.Defects.SyncStatus_New to SyncStatus; it runs after version 202011111354, which
 * has already dropped the old column of that name.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111355)]
    public class Migration_202011111355_Defects_SyncStatus_MigrateEnumToInteger_Step4 : Migration
    {
        public override void Up()
        {
            Rename.Column("SyncStatus_New").OnTable("Defects").InSchema("tmjira").To("SyncStatus");
        }

        public override void Down()
        {
            // On rollback this step runs before Step3's Down, so the name SyncStatus is free again
            // before that step recreates it.
            Rename.Column("SyncStatus").OnTable("Defects").InSchema("tmjira").To("SyncStatus_New");
        }
    }
}
