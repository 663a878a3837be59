/*
 * Adds five nullable integer ratio columns to tmsap.Connections and removes them again on
 * rollback. Its version number is higher than the initial migration's, so FluentMigrator runs it
 * after the table exists.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Sap.Connector.Persistence.Migrations;

/// <summary>
/// Adds Heatmap ratio columns to the Connection table.
/// </summary>
[Tags("Development", "Staging", "Production")]
[Tags("V1")]
[Migration(202302191550)]
public class Migration_202302191550_SapAlterHeatmapSettings : Migration
{
    public override void Up()
    {
        // Nullable, so existing rows get NULL without needing a default. This matches the int?
        // ratio properties on the payloads.
        Create.Column("UserRatio").OnTable("Connections").InSchema("tmsap").AsInt32().Nullable();
        Create.Column("ExecutionRatio").OnTable("Connections").InSchema("tmsap").AsInt32().Nullable();
        Create.Column("TimeRatio").OnTable("Connections").InSchema("tmsap").AsInt32().Nullable();
        Create.Column("ObjectRatio").OnTable("Connections").InSchema("tmsap").AsInt32().Nullable();
        Create.Column("IntensityRatio").OnTable("Connections").InSchema("tmsap").AsInt32().Nullable();
    }

    public override void Down()
    {
        Delete.Column("UserRatio").FromTable("Connections").InSchema("tmsap");
        Delete.Column("ExecutionRatio").FromTable("Connections").InSchema("tmsap");
        Delete.Column("TimeRatio").FromTable("Connections").InSchema("tmsap");
        Delete.Column("ObjectRatio").FromTable("Connections").InSchema("tmsap");
        Delete.Column("IntensityRatio").FromTable("Connections").InSchema("tmsap");
    }
}
