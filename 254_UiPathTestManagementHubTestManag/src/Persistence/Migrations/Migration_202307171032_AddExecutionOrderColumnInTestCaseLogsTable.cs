/*
 * Adds a non-null integer ExecutionOrder column to tmcore.TestCaseLogs. Existing rows get the
 * default of 0, and FluentMigrator reverses Up by dropping the column.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202307171032)]
    [ExcludeFromCodeCoverage]
    public class Migration_202307171032_AddExecutionOrderColumnInTestCaseLogsTable : AutoReversingMigration
    {
        public override void Up()
        {
            Create.Column("ExecutionOrder").OnTable("TestCaseLogs")
                .InSchema("tmcore")
                .AsInt32().NotNullable().WithDefaultValue(0);
        }
    }
}
