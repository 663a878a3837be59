/*
 * Adds a non-null boolean EnforceExecutionOrder column to tmcore.TestExecutions. The default of 0
 * fills existing rows with false, and FluentMigrator reverses Up by dropping the column.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202307141717)]
    [ExcludeFromCodeCoverage]
    public class Migration_202307141717_AddEnforceExecutionOrderColumnInTestExecutionsTable : AutoReversingMigration
    {
        public override void Up()
        {
            Create.Column("EnforceExecutionOrder").OnTable("TestExecutions")
                .InSchema("tmcore")
                .AsBoolean().NotNullable().WithDefaultValue(0);
        }
    }
}
