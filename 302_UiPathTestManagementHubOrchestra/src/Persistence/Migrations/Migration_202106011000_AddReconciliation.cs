/*
 * Creates the Reconciliations table in the tmorch schema, keyed by a Guid Id, with a unique index
 * on TenantId and the helper's fast-Guid setup on Id; Down reverses each step in the opposite
 * order.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202106011000, TransactionBehavior.Default)]
public class Migration_202106011000_AddReconciliation : Migration
{
    public override void Up()
    {
        // TestSetExecutionId, BatchExecutionKey and InitializedAt are nullable, so a row can be
        // stored with only a tenant and a maintenance start; Version is a server-maintained
        // rowversion.
        Create.Table("Reconciliations").InSchema("tmorch")
            .WithColumn("Id")
                .AsGuid()
                .PrimaryKey()
            .WithColumn("TenantId")
                .AsGuid()
                .NotNullable()
            .WithColumn("MaintenanceStart")
                .AsDateTime()
                .NotNullable()
            .WithColumn("TestSetExecutionId")
                .AsInt64()
                .Nullable()
            .WithColumn("BatchExecutionKey")
                .AsGuid()
                .Nullable()
            .WithColumn("InitializedAt")
                .AsDateTime()
                .Nullable()
            .WithColumn("Version")
                .AsCustom("rowversion")
                .NotNullable();

        // Unique on TenantId alone, so a tenant can hold at most one reconciliation row.
        Create.Index()
            .OnTable("Reconciliations").InSchema("tmorch")
            .OnColumn("TenantId").Unique();
        
        MigrationHelper.AddFastGuidForColumn(this, "tmorch", "Reconciliations", "Id");
    }

    public override void Down()
    {
        MigrationHelper.RemoveFastGuidForColumn(this, "tmorch", "Reconciliations", "Id");

        Delete.Index()
            .OnTable("Reconciliations").InSchema("tmorch")
            .OnColumn("TenantId");
        
        Delete.Table("Reconciliations").InSchema("tmorch");
    }
}
