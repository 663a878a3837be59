/*
 * Creates tmorch.TenantSynchronizationStatus with one row per tenant, keyed by TenantId. As an
 * AutoReversingMigration, its rollback is derived from Up and drops the table.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Migration(202103121300)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202103121300_AddTenantSynchronizationStatus : AutoReversingMigration
{
    public override void Up()
    {
        // FirstSynchronizationIncompleteTestSetExecutionId is Int64, and the next migration fills
        // it from the TestSetExecutionId column kept on TestSetExecutions.
        Create.Table("TenantSynchronizationStatus").InSchema("tmorch")
           .WithColumn("TenantId").AsGuid().NotNullable().PrimaryKey()
           .WithColumn("BatchExecutionKey").AsGuid().NotNullable()
           .WithColumn("FirstSynchronizationIncompleteTestSetExecutionId").AsInt64().NotNullable()
           .WithColumn("Invalidated").AsBoolean().NotNullable();
    }
}
