/*
 * Adds a tmcore.TenantDecommissionAudit table recording tenant decommission operations by entity,
 * with status, type and timing, and drops it again on rollback.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [ExcludeFromCodeCoverage]
    [Migration(202205250100)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202205250100_TenantDecommissionAudit : Migration
    {
        public override void Up() {
            Create.Table("TenantDecommissionAudit")
                .InSchema("tmcore")
                .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
                .WithColumn("Entity").AsString().NotNullable()
                .WithColumn("TenantId").AsGuid().NotNullable()
                .WithColumn("OperationId").AsGuid().NotNullable()
                .WithColumn("OperationStart").AsDateTime2().NotNullable()
                .WithColumn("OperationEnd").AsDateTime2().Nullable()
                .WithColumn("OperationStatus").AsString().NotNullable()
                .WithColumn("OperationType").AsString().NotNullable()
                .WithColumn("Created").AsDateTime2().NotNullable();

            // Runs after Create.Table so the Id column it targets already exists.
            MigrationHelper.AddFastGuidForColumn(this, "tmcore", "TenantDecommissionAudit", "Id");
        }

        public override void Down() {
            // Down mirrors Up in reverse: the Id column change is undone before the table is
            // deleted.
            MigrationHelper.RemoveFastGuidForColumn(this, "tmcore", "TenantDecommissionAudit", "Id");

            Delete.Table("TenantDecommissionAudit").InSchema("tmcore");
        }
    }
}
