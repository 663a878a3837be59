/*
 * Adds a rowversion column named Version to the test set, test case and test execution tables, and
 * Down drops the three columns in reverse order.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202106010900, TransactionBehavior.Default)]
public class Migration_202106010900_AddConcurrencyTokens : Migration
{
    public override void Up()
    {
        // SQL Server fills rowversion itself and changes it on every row update, so NotNullable
        // works on existing rows and the value can serve as a concurrency check.
        Alter.Table("TestSetExecutions").InSchema("tmorch")
            .AddColumn("Version")
                .AsCustom("rowversion")
                .NotNullable();

        Alter.Table("TestCaseExecutions").InSchema("tmorch")
            .AddColumn("Version")
                .AsCustom("rowversion")
                .NotNullable();

        Alter.Table("TestExecutions").InSchema("tmorch")
            .AddColumn("Version")
                .AsCustom("rowversion")
                .NotNullable();
    }

    public override void Down()
    {
        Delete.Column("Version")
            .FromTable("TestExecutions").InSchema("tmorch");
        
        Delete.Column("Version")
            .FromTable("TestCaseExecutions").InSchema("tmorch");
        
        Delete.Column("Version")
            .FromTable("TestSetExecutions").InSchema("tmorch");
    }
}
