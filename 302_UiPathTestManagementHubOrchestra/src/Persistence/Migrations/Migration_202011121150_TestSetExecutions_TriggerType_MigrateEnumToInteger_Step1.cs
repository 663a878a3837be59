/*
 * Starts converting TestSetExecutions.TriggerType to an integer by adding TriggerType_New as a
 * nullable Int32, so that tables with rows accept it. Rollback drops only that column.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011121150, TransactionBehavior.None)]
public class
    Migration_202011121150_TestSetExecutions_TriggerType_MigrateEnumToInteger_Step1 : FluentMigrator.Migration
{
    public override void Up()
    {
        Create.Column("TriggerType_New")
            .OnTable("TestSetExecutions")
            .InSchema("tmorch")
            .AsInt32()
            .Nullable();
    }

    public override void Down()
    {
        Delete.Column("TriggerType_New").FromTable("TestSetExecutions").InSchema("tmorch");
    }
}
