/*
 * Drops the InputArguments and OutputArguments columns from test case executions; Down restores
 * them as nullable strings of maximum length.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202207060000L)]
[ExcludeFromCodeCoverage]
public class Migration_202207060000_TestCaseExecution_RemoveInputOutputArguments : Migration
{
    public override void Up()
    {
        Delete.Column("InputArguments").FromTable("TestCaseExecutions").InSchema("tmorch");
        Delete.Column("OutputArguments").FromTable("TestCaseExecutions").InSchema("tmorch");
    }

    public override void Down()
    {
        // Down brings the columns back empty, because dropping a column discards its values and
        // nothing here copies them elsewhere.
        Alter.Table("TestCaseExecutions").InSchema("tmorch")
            .AddColumn("InputArguments").AsString(int.MaxValue).Nullable();
        Alter.Table("TestCaseExecutions").InSchema("tmorch")
            .AddColumn("OutputArguments").AsString(int.MaxValue).Nullable();
    }
}
