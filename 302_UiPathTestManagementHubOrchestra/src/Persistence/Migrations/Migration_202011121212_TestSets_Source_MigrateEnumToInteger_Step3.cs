using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201112][1212]

[Migration(202011121212L)]

// Migration to drop string column - SourceType
//
public class Migration_202011121212_TestSets_Source_MigrateEnumToInteger_Step3 : Migration
{
    public override void Up()
    {
        // This needs Step2 to have copied every value first. After this point the text column is
        // gone.
        Delete.Column("SourceType").FromTable(Constants.TableTestSets).InSchema(Constants.SCHEMA);
    }

    public override void Down()
    {
        // The column is recreated empty and nullable. Step2's Down fills it back in.
        Create.Column("SourceType").OnTable(Constants.TableTestSets).InSchema(Constants.SCHEMA)
            .AsString(255).Nullable();
    }
}
