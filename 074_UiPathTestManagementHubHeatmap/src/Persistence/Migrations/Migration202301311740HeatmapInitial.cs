/*
 * FluentMigrator migration that creates the tmsap.Heatmap table keyed by a Guid Id, then applies
 * the shared fast-Guid helper to that key column. Down undoes these steps in reverse order.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Heatmap.Persistence.Migrations;

/// <summary>
/// With these tags, the migration is picked up when the runner filters by V1 or by one of the
/// listed environments.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202301311740)]
[ExcludeFromCodeCoverage]
public class Migration202301311740HeatmapInitial : Migration
{
    public override void Up()
    {
        Create.Table("Heatmap").InSchema("tmsap")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("ProjectId").AsGuid().NotNullable()
            .WithColumn("TenantId").AsGuid().NotNullable()
            .WithColumn("DataSource").AsString().NotNullable()
            .WithColumn("RangeType").AsString().Nullable()
            .WithColumn("AttachmentId").AsGuid().NotNullable()
            .WithColumn("Created").AsDateTime().NotNullable()
            .WithColumn("CreatedBy").AsGuid().Nullable()
            .WithColumn("Updated").AsDateTime().NotNullable()
            .WithColumn("ConnectionId").AsGuid().NotNullable()
            .WithColumn("UpdatedBy").AsGuid().Nullable();

        // This runs after the table is created, because the helper targets the Id column of that
        // table.
        MigrationHelper.AddFastGuidForColumn(this, "tmsap", "Heatmap", "Id");
    }

    public override void Down()
    {
        // The helper's change is removed before the table is dropped, mirroring the order in Up.
        MigrationHelper.RemoveFastGuidForColumn(this, "tmsap", "Heatmap", "Id");

        Delete.Table("Heatmap").InSchema("tmsap");
    }
}
