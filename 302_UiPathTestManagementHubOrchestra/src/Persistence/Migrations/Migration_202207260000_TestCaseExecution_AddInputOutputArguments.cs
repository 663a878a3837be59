/*
 * Re-adds InputArguments and OutputArguments to test case executions as nullable maximum-length
 * strings, after the 202207060000 migration dropped them; Down drops them again.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202207260000L)]
[ExcludeFromCodeCoverage]
public class Migration_202207260000_TestCaseExecution_AddInputOutputArguments : Migration
{
    public override void Up()
    {
        // Nullable, so the columns can be added to a table that already has rows, and those rows
        // hold NULL.
        Create.Column("InputArguments").OnTable("TestCaseExecutions").InSchema("tmorch")
            .AsString(int.MaxValue).Nullable();
        Create.Column("OutputArguments").OnTable("TestCaseExecutions").InSchema("tmorch")
            .AsString(int.MaxValue).Nullable();
    }

    public override void Down()
    {
        Delete.Column("InputArguments").FromTable("TestCaseExecutions").InSchema("tmorch");
        Delete.Column("OutputArguments").FromTable("TestCaseExecutions").InSchema("tmorch");
    }
}
