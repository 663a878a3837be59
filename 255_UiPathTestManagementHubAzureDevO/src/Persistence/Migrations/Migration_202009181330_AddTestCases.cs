/*
 * Adds the TestCases table, shaped like Requirements: it links an Azure DevOps id and revision
 * under a connection to a test case id and project id in test management. The key defaults to a
 * new GUID, and the reverse migration drops the constraint and the table.
 */
using FluentMigrator;
using FluentMigrator.Expressions;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations
{
    [Migration(202009181330, TransactionBehavior.Default)]
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_202009181330_AddTestCases : AutoReversingMigration
    {
        private const string _schemaName = "tmazdevops";

        public override void Up()
        {
            Create.Table("TestCases")
                .InSchema(_schemaName)
                .WithColumn("Id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("ConnectionId").AsGuid().NotNullable()
                .WithColumn("AzureDevOpsId").AsString().NotNullable()
                .WithColumn("AzureDevOpsRevision").AsString().NotNullable()
                .WithColumn("TmTestCaseId").AsGuid().NotNullable()
                .WithColumn("TmProjectId").AsGuid().NotNullable();

            // Applies the same one-row-per-id-and-connection rule as Requirements. SQL Server
            // requires constraint names to be unique within a schema, and the _TestCase suffix
            // keeps this one distinct from the Requirements constraint.
            Create
                .UniqueConstraint("UC_AzureDevOpsId_ConnectionId_TestCase")
                .OnTable("TestCases")
                .WithSchema(_schemaName)
                .Columns("AzureDevOpsId", "ConnectionId");
        }
    }
}
