using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201112][1152]

[Migration(202011121152L)]

// Migration to drop string column - TriggerType
//
public class Migration_202011121152_TestSetExecutions_TriggerType_MigrateEnumToInteger_Step3 : Migration
{
    public override void Up()
    {
        // Only safe after Step2 has copied every value into TriggerType_New. Down brings the
        // column back empty and nullable.
        Delete.Column("TriggerType").FromTable(Constants.TableTestSetExecutions).InSchema(Constants.SCHEMA);
    }

    public override void Down()
    {
        // The column comes back with no data. Step2's Down fills it from TriggerType_New again.
        Create.Column("TriggerType").OnTable(Constants.TableTestSetExecutions).InSchema(Constants.SCHEMA)
            .AsString(255).Nullable();
    }
}
