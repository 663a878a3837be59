/*
 * Drops InputArguments and OutputArguments from test case executions once more, after the
 * 202207260000 migration re-added them, so Up expects both columns to exist.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202208010000L)]
[ExcludeFromCodeCoverage]
public class Migration_202208010000_TestCaseExecution_RemoveInputOutputArguments : Migration
{
    public override void Up()
    {
        Delete.Column("InputArguments").FromTable("TestCaseExecutions").InSchema("tmorch");
        Delete.Column("OutputArguments").FromTable("TestCaseExecutions").InSchema("tmorch");
    }

    public override void Down()
    {
        // Down recreates them with the same nullable maximum-length type, but any data they held
        // is gone.
        Create.Column("InputArguments").OnTable("TestCaseExecutions").InSchema("tmorch")
            .AsString(int.MaxValue).Nullable();
        Create.Column("OutputArguments").OnTable("TestCaseExecutions").InSchema("tmorch")
            .AsString(int.MaxValue).Nullable();
    }
}
