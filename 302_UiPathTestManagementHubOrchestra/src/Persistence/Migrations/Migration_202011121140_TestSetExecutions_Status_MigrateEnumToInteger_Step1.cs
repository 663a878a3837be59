/*
 * First of four steps that replace the text Status of TestSetExecutions with an integer. It adds
 * Status_New as nullable so that tables with rows accept it, and Step2 fills it.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011121140, TransactionBehavior.None)]
public class
    Migration_202011121140_TestSetExecutions_Status_MigrateEnumToInteger_Step1 : FluentMigrator.Migration
{
    public override void Up()
    {
        Create.Column("Status_New")
            .OnTable("TestSetExecutions")
            .InSchema("tmorch")
            .AsInt32()
            .Nullable();
    }

    public override void Down()
    {
        Delete.Column("Status_New").FromTable("TestSetExecutions").InSchema("tmorch");
    }
}
