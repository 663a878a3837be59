/*
 * Third step: drops the text Status after Step2 has copied it into Status_New. Rollback recreates
 * the column as nullable, because existing rows have no value until Step2's Down fills them.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011121142, TransactionBehavior.None)]
public class
    Migration_202011121142_TestSetExecutions_Status_MigrateEnumToInteger_Step3 : FluentMigrator.Migration
{
    public override void Up()
    {
        Delete.Column("Status").FromTable("TestSetExecutions").InSchema("tmorch");
    }

    public override void Down()
    {
        Create.Column("Status")
            .OnTable("TestSetExecutions")
            .InSchema("tmorch")
            .AsString(255).Nullable();
    }
}
