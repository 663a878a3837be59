/*
 * Adds a non-null integer RunId column to both TestExecutions and TestCaseLogs, and Down drops
 * both columns.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations;
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202302261050)]
[ExcludeFromCodeCoverage]
public class Migration_202302261050_AddColumnRunIdToTestExecutionsAndTestCaseLogs : Migration
{
    public override void Up()
    {
        // The default of 1 is what lets a NOT NULL column be added to a table that already has
        // rows, since each existing row gets RunId = 1.
        Create.Column("RunId")
            .OnTable("TestExecutions")
            .InSchema("tmqtest")
            .AsInt32()
            .NotNullable()
            .WithDefaultValue(1);

        Create.Column("RunId")
            .OnTable("TestCaseLogs")
            .InSchema("tmqtest")
            .AsInt32()
            .NotNullable()
            .WithDefaultValue(1);
    }

    /// <summary>
    /// Dropping RunId from TestCaseLogs must wait until migration 202302261255 has been rolled
    /// back, because its index uses this column.
    /// </summary>
    public override void Down()
    {
        Delete.Column("RunId")
            .FromTable("TestExecutions")
            .InSchema("tmqtest");

        Delete.Column("RunId")
            .FromTable("TestCaseLogs")
            .InSchema("tmqtest");
    }
}
