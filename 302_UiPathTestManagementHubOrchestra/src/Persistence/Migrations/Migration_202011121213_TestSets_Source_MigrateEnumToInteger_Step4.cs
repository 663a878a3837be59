using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201112][1213]

[Migration(202011121213L)]

// Migration to rename int column - SourceType_New
//
public class Migration_202011121213_TestSets_Source_MigrateEnumToInteger_Step4 : Migration
{
    public override void Up()
    {
        // Step2's Down depends on the name SourceType_New, so this must be undone before it runs.
        Rename.Column("SourceType_New").OnTable(Constants.TableTestSets).InSchema(Constants.SCHEMA).To(Constants.ColumnSourceType);
    }

    public override void Down()
    {
        Rename.Column(Constants.ColumnSourceType).OnTable(Constants.TableTestSets).InSchema(Constants.SCHEMA).To("SourceType_New");
    }
}
