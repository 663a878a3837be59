/*
 * FluentMigrator migration that creates the tenantdecom.TenantDecommissionLogs table behind
 * TenantDecommissionLogEntity, and drops it again on Down. It carries the V1 tag and the
 * Development, Staging and Production tags, which a tag-filtered runner uses to select it.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TenantDecommission.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202212222007)]
[ExcludeFromCodeCoverage]
public class Migration_202212222007_AddTenantDecommissionLogsTable : Migration
{
    public override void Up()
    {
        // CreatedBy is the only column explicitly nullable, and RowCount defaults to 0. The delete
        // processor fills every other column, and its ProcessorName and its ObjectName of the form
        // [schema].[table] must fit in 128 characters.
        Create.Table("TenantDecommissionLogs")
            .InSchema("tenantdecom")
            .WithColumn("Id")
            .AsGuid().PrimaryKey()
            .WithColumn("ExecutionStarted")
            .AsDateTime().NotNullable()
            .WithColumn("ExecutionFinished")
            .AsDateTime().NotNullable()
            .WithColumn("ProcessorName")
            .AsString(128).NotNullable()
            .WithColumn("RowCount")
            .AsInt32().WithDefaultValue(0)
            .WithColumn("ObjectName")
            .AsString(128).NotNullable()
            .WithColumn("Created")
            .AsDateTime().NotNullable()
            .WithColumn("CreatedBy")
            .AsGuid().Nullable()
            .WithColumn("TenantDecommissionJobId")
            .AsGuid().NotNullable()
            .WithColumn("TenantId")
            .AsGuid().NotNullable();

        var tableName = "TenantDecommissionLogs";
        var schema = "tenantdecom";

        MigrationHelper.AddFastGuidForColumn(this, schema, tableName, "Id");

        // Links each log row to its job, so a log can only be inserted for an existing
        // TenantDecommissionJobs row.
        MigrationHelper.CreateFk(this, schema, fkName: string.Empty, tableName, "TenantDecommissionJobId", "TenantDecommissionJobs", "Id");
    }

    public override void Down()
    {
        var tableName = "TenantDecommissionLogs";
        var schema = "tenantdecom";

        // Down undoes the helper's change on Id before dropping the table, reversing the order Up
        // used; dropping the table also removes its foreign key.
        MigrationHelper.RemoveFastGuidForColumn(this, schema, tableName, "Id");

        Delete.Table(tableName).InSchema(schema);
    }
}
