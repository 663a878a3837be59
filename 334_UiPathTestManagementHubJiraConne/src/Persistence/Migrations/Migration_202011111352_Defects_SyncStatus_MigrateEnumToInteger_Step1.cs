using FluentMigrator;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111352)]
    public class Migration_202011111352_Defects_SyncStatus_MigrateEnumToInteger_Step1 : Migration
    {
        /// <summary>
        /// The column starts out nullable because existing rows have no value yet; Step2 fills it
        /// and then makes it not nullable.
        /// </summary>
        public override void Up()
        {
            // first migration in the string-to-int transition of the "SyncStatus" table column
            // NOTE: add a new nullable "SyncStatus_New" column
            Create.Column("SyncStatus_New")
                .OnTable("Defects")
                .InSchema("tmjira")
                .AsInt32()
                .Nullable();

            // NOTE: continued in the "Migration_202011111353_Defects_SyncStatus_MigrateEnumToInteger_Step2" migration
        }

        /// <summary>
        /// Drops only the added column, leaving SyncStatus as it was before Up.
        /// </summary>
        public override void Down()
        {
            Delete.Column("SyncStatus_New")
                .FromTable("Defects")
                .InSchema("tmjira");
        }
    }
}
