/*
 * Adds a non-nullable integer RunId column to tmsnow.TestExecutions and tmsnow.TestCaseLogs, and
 * drops both columns on rollback.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Persistence.Migrations
{
    using System.Diagnostics.CodeAnalysis;

    using UiPath.TestManagementHub.Common.Database;

    using FluentMigrator;

    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    [Migration(202302251250, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202302251250_AddColumnRunIdToTestExecutionsAndTestCaseLogs : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The default of 1 gives every existing row a value; adding a non-nullable column to a
            // populated table fails without one. As a result, all older rows count as run 1.
            Create.Column("RunId")
                .OnTable("TestExecutions")
                    .InSchema("tmsnow")
                .AsInt32()
                .NotNullable()
                .WithDefaultValue(1);

            Create.Column("RunId")
                .OnTable("TestCaseLogs")
                    .InSchema("tmsnow")
                .AsInt32()
                .NotNullable()
                .WithDefaultValue(1);
        }

        /// <summary>
        /// Rollback runs in descending version order, so migration 202302251255 removes its RunId
        /// index before these columns are dropped.
        /// </summary>
        public override void Down()
        {
            Delete.Column("RunId")
                .FromTable("TestExecutions")
                    .InSchema("tmsnow");

            Delete.Column("RunId")
                .FromTable("TestCaseLogs")
                    .InSchema("tmsnow");
        }
    }
}
