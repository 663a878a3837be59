/*
 * Adds the Requirements table, which links an Azure DevOps id and revision under a connection to a
 * requirement id and project id in test management. Up only creates objects, so the auto-reversed
 * Down step drops the constraint and the table.
 */
using FluentMigrator;
using FluentMigrator.Expressions;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Persistence.Migrations
{
    [Migration(202009070830, TransactionBehavior.Default)]
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_202009070830_AddRequirements : AutoReversingMigration
    {
        private const string _schemaName = "tmazdevops";

        public override void Up()
        {
            Create.Table("Requirements")
                .InSchema(_schemaName)
                .WithColumn("Id").AsGuid().NotNullable().PrimaryKey().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("ConnectionId").AsGuid().NotNullable()
                .WithColumn("AzureDevOpsId").AsString().NotNullable()
                .WithColumn("AzureDevOpsRevision").AsString().NotNullable()
                .WithColumn("TmRequirementId").AsGuid().NotNullable()
                .WithColumn("TmProjectId").AsGuid().NotNullable();

            // Each Azure DevOps id may appear once per connection: inserting the same id twice
            // under one connection fails, while two connections may each map it. No foreign key to
            // Connections is declared, so ConnectionId is not checked against that table.
            Create
                .UniqueConstraint("UC_AzureDevOpsId_ConnectionId")
                .OnTable("Requirements")
                .WithSchema(_schemaName)
                .Columns("AzureDevOpsId", "ConnectionId");
        }
    }
}
