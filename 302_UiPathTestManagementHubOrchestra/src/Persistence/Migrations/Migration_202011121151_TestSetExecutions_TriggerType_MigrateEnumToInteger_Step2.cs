using FluentMigrator;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201112][1151]

[Migration(202011121151L)]

// Migration to update data values of TestSetExecutions.TriggerType_New:
//  from 'Manual' to 0 (Manual), 
//  from 'Scheduled' to 1 (Scheduled)
//  from 'ExternalTool' to 2 (ExternalTool)
//
public class Migration_202011121151_TestSetExecutions_TriggerType_MigrateEnumToInteger_Step2 : Migration
{
    /// <summary>
    /// Copies each text trigger kind into its integer column while the old text column still
    /// exists.
    /// </summary>
    public override void Up()
    {
        // Matching is on LOWER(TriggerType), so any casing of the three names maps. A value
        // outside them gets NULL from the CASE, and the NOT NULL change below then fails.
        Execute.Sql($@"
                UPDATE
                  [{Constants.SCHEMA}].[{Constants.TableTestSetExecutions}]
                SET
                  [TriggerType_New] = CASE
                    WHEN LOWER([TriggerType]) = 'manual' THEN {(int)ExecutionTriggerType.Manual}
                    WHEN LOWER([TriggerType]) = 'scheduled' THEN {(int)ExecutionTriggerType.Scheduled}
                    WHEN LOWER([TriggerType]) = 'externaltool' THEN {(int)ExecutionTriggerType.ExternalTool}
                  END;
            ");

        // This runs after the UPDATE because the column can only become required once every row
        // holds a number.
        Alter.Column("TriggerType_New").OnTable(Constants.TableTestSetExecutions).InSchema(Constants.SCHEMA)
            .AsInt32().NotNullable();
    }

    public override void Down()
    {
        // Numbers outside the three enum values become NULL here, and making TriggerType NOT NULL
        // below then fails.
        Execute.Sql($@"
                UPDATE
                  [{Constants.SCHEMA}].[{Constants.TableTestSetExecutions}]
                SET
                  [TriggerType] = CASE
                    WHEN [TriggerType_New] = {(int)ExecutionTriggerType.Manual} THEN 'Manual'
                    WHEN [TriggerType_New] = {(int)ExecutionTriggerType.Scheduled} THEN 'Scheduled'
                    WHEN [TriggerType_New] = {(int)ExecutionTriggerType.ExternalTool} THEN 'ExternalTool'
                END;
            ");

        Alter.Column("TriggerType").OnTable(Constants.TableTestSetExecutions).InSchema(Constants.SCHEMA)
            .AsString(255).NotNullable();
    }
}
