/*
 * Adds a nullable AutomationId GUID column to TestCases, so existing rows get null; the
 * auto-reversed Down step drops the column.
 */
using FluentMigrator;
using FluentMigrator.Expressions;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations
{
    [Migration(202009241900, TransactionBehavior.Default)]
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_202009241900_TestCases_AddAutomationId : AutoReversingMigration
    {
        private const string _schemaName = "tmazdevops";

        public override void Up()
        {
            Create.Column("AutomationId")
                .OnTable("TestCases")
                .InSchema(_schemaName)
                .AsGuid().Nullable();
        }
    }
}
