/*
 * Final step: renames Status_New to Status so the integer column takes the original name. Rollback
 * renames it back so that the earlier rollbacks find Status_New.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011121143, TransactionBehavior.None)]
public class
    Migration_202011121143_TestSetExecutions_Status_MigrateEnumToInteger_Step4 : FluentMigrator.Migration
{
    public override void Up()
    {
        Rename.Column("Status_New").OnTable("TestSetExecutions").InSchema("tmorch").To("Status");
    }

    public override void Down()
    {
        Rename.Column("Status").OnTable("TestSetExecutions").InSchema("tmorch").To("Status_New");
    }
}
