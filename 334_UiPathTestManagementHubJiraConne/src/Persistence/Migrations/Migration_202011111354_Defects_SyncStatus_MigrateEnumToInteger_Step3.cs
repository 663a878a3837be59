/*
 * Removes the old SyncStatus column from tmjira.Defects, which frees the name for the rename that
 * migration 202011111355 runs right after it.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111354)]
    public class Migration_202011111354_Defects_SyncStatus_MigrateEnumToInteger_Step3 : Migration
    {
        public override void Up()
        {
            Delete.Column("SyncStatus").FromTable("Defects").InSchema("tmjira");
        }

        public override void Down()
        {
            // Down only recreates an empty column, so values that Up dropped are not restored.
            Create.Column("SyncStatus").OnTable("Defects").InSchema("tmjira").AsString(255).Nullable().WithDefaultValue("None");
        }
    }
}
