/*
 * Creates tenantdecom.TenantDecommissionJobs, the table behind the DbContext's
 * TenantDecommissionJobs set, and then calls MigrationHelper on its Id column. Down undoes both
 * steps in reverse order. Each row holds tenant and organization ids, a callback URL, an operation
 * id, status and retry data, error text, audit fields and execution start and finish times.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TenantDecommission.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Tags(Tags.V1)]
[Tags(Tags.Development, Tags.Staging, Tags.Production)]
[Migration(202212222006, TransactionBehavior.None)]
public class Migration_202212222006_AddTenantDecommissionJobsTable : Migration
{
    public override void Up()
    {

        Create.Table("TenantDecommissionJobs").InSchema("tenantdecom")
            .WithColumn("Id").AsGuid().PrimaryKey()
            .WithColumn("TenantId").AsGuid().NotNullable()
            .WithColumn("OrganizationId").AsGuid().NotNullable()
            .WithColumn("CallbackUrl").AsString(2048).NotNullable()
            .WithColumn("DeletionTime").AsDateTime().Nullable()
            .WithColumn("OperationId").AsGuid().NotNullable()
            .WithColumn("RetryCount").AsInt32().WithDefaultValue(0)
            .WithColumn("Status").AsInt32().NotNullable()
            .WithColumn("ErrorDetails").AsString(5000).Nullable()
            .WithColumn("Created").AsDateTime().NotNullable()
            .WithColumn("Updated").AsDateTime().NotNullable()
            .WithColumn("CreatedBy").AsGuid().Nullable()
            .WithColumn("UpdatedBy").AsGuid().Nullable()
            .WithColumn("ExecutionStarted").AsDateTime().Nullable()
            .WithColumn("ExecutionFinished").AsDateTime().Nullable();

        MigrationHelper.AddFastGuidForColumn(this, "tenantdecom", "TenantDecommissionJobs", "Id");
    }

    public override void Down()
    {
        // This runs before Delete.Table so the helper's changes to Id are removed while the column
        // still exists.
        MigrationHelper.RemoveFastGuidForColumn(this, "tenantdecom", "TenantDecommissionJobs", "Id");
        Delete.Table("TenantDecommissionJobs").InSchema("tenantdecom");
    }
}
