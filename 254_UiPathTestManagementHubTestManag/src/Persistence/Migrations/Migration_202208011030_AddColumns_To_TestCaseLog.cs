/*
 * Extends tmcore.TestCaseLogs with five nullable columns for host machine, robot name, info text
 * and input and output arguments, and Down drops the same five. Because every new column is
 * nullable, existing log rows just get NULL and no default value is needed.
 */
using FluentMigrator;
using System;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [ExcludeFromCodeCoverage]
    [Migration(202208011030)] // yyyyMMddHHmm
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_202208011030_AddColumns_To_TestCaseLog : Migration
    {
        public override void Up()
        {
            // The two name columns are capped at 255 characters, while Info and both argument
            // columns use int.MaxValue, which FluentMigrator's SQL Server generator maps to an
            // unbounded NVARCHAR(MAX).
            Create
                .Column("HostMachineName")
                .OnTable("TestCaseLogs")
                .InSchema("tmcore")
                .AsString(255)
                .Nullable();

            Create
                .Column("Info")
                .OnTable("TestCaseLogs")
                .InSchema("tmcore")
                .AsString(int.MaxValue)
                .Nullable();

            // Arguments are stored as free text, one column for inputs and one for outputs, with
            // no length limit.
            Create
                .Column("InputArguments")
                .OnTable("TestCaseLogs")
                .InSchema("tmcore")
                .AsString(int.MaxValue)
                .Nullable();

            Create
                .Column("OutputArguments")
                .OnTable("TestCaseLogs")
                .InSchema("tmcore")
                .AsString(int.MaxValue)
                .Nullable();

            Create
                .Column("RobotName")
                .OnTable("TestCaseLogs")
                .InSchema("tmcore")
                .AsString(255)
                .Nullable();
        }

        public override void Down()
        {
            // Dropping these columns discards any values stored in them; running Up again
            // recreates them empty.
            Delete
                .Column("HostMachineName")
                .FromTable("TestCaseLogs")
                .InSchema("tmcore");

            Delete
                .Column("Info")
                .FromTable("TestCaseLogs")
                .InSchema("tmcore");

            Delete
                .Column("InputArguments")
                .FromTable("TestCaseLogs")
                .InSchema("tmcore");

            Delete
                .Column("OutputArguments")
                .FromTable("TestCaseLogs")
                .InSchema("tmcore");

            Delete
                .Column("RobotName")
                .FromTable("TestCaseLogs")
                .InSchema("tmcore");
        }
    }
}
