/*
 * Adds two nullable StartPeriod and EndPeriod string columns, each up to 255 characters, to
 * tmsap.Heatmap. Down drops them again; the version number places this migration after the initial
 * table migration.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Heatmap.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202302261911)]
public class Migration_202302261911_SapAlterHeatmapTable : Migration
{
    public override void Up()
    {
        Create.Column("StartPeriod").OnTable("Heatmap").InSchema("tmsap").AsString(255).Nullable();
        Create.Column("EndPeriod").OnTable("Heatmap").InSchema("tmsap").AsString(255).Nullable();
    }

    public override void Down()
    {     
        Delete.Column("StartPeriod").FromTable("Heatmap").InSchema("tmsap");
        Delete.Column("EndPeriod").FromTable("Heatmap").InSchema("tmsap");
    }
}
