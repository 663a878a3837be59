using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201112][1153]

[Migration(202011121153L)]

// Migration to rename int column - TriggerType_New
//
public class Migration_202011121153_TestSetExecutions_TriggerType_MigrateEnumToInteger_Step4 : Migration
{
    public override void Up()
    {
        // After this rename, TriggerType_New no longer exists, so Step2's Down can only run once
        // this Down has renamed the column back.
        Rename.Column("TriggerType_New").OnTable(Constants.TableTestSetExecutions).InSchema(Constants.SCHEMA).To(Constants.ColumnTriggerType);
    }

    public override void Down()
    {
        Rename.Column(Constants.ColumnTriggerType).OnTable(Constants.TableTestSetExecutions).InSchema(Constants.SCHEMA).To("TriggerType_New");
    }
}
