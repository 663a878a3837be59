using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201112][1210]

[Migration(202011121210L)]

// Migration to add new nullable integer column;
// after this point, both old (string) and new (int) columns will hold data tha we will want to migrate
//
public class Migration_202011121210_TestSets_Source_MigrateEnumToInteger_Step1 : Migration
{
    public override void Up()
    {
        // The column starts out nullable because existing rows have no value yet. Step2 fills it
        // and then makes it required.
        Create.Column("SourceType_New").OnTable(Constants.TableTestSets).InSchema(Constants.SCHEMA)
            .AsInt32().Nullable();
    }

    public override void Down()
    {
        // Dropping the column loses any integers copied into it, but SourceType still holds the
        // text.
        Delete.Column("SourceType_New").FromTable(Constants.TableTestSets).InSchema(Constants.SCHEMA);
    }
}
