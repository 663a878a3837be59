using FluentMigrator;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201112][1211]

[Migration(202011121211L)]

// Migration to update data values of TestSets.SourceType_New:
//  from 'User' to 0 (User), 
//  from 'ExternalTool' to 1 (ExternalTool)
//
public class Migration_202011121211_TestSets_Source_MigrateEnumToInteger_Step2 : Migration
{
    public override void Up()
    {
        // The match ignores case. A SourceType other than user or externaltool gets NULL, and the
        // NOT NULL change below then fails.
        Execute.Sql($@"
                UPDATE
                  [{Constants.SCHEMA}].[{Constants.TableTestSets}]
                SET
                  [SourceType_New] = CASE
                    WHEN LOWER([SourceType]) = 'user' THEN {(int)TestSetSourceType.User}
                    WHEN LOWER([SourceType]) = 'externaltool' THEN {(int)TestSetSourceType.ExternalTool}
                  END;
            ");

        // This must come after the UPDATE. Every row has to hold a number before the column can be
        // required.
        Alter.Column("SourceType_New").OnTable(Constants.TableTestSets).InSchema(Constants.SCHEMA)
            .AsInt32().NotNullable();
    }

    public override void Down()
    {
        // Numbers other than the two enum values become NULL, and the NOT NULL change below then
        // fails.
        Execute.Sql($@"
                UPDATE
                  [{Constants.SCHEMA}].[{Constants.TableTestSets}]
                SET
                  [SourceType] = CASE
                    WHEN [SourceType_New] = {(int)TestSetSourceType.User} THEN 'User'
                    WHEN [SourceType_New] = {(int)TestSetSourceType.ExternalTool} THEN 'ExternalTool'
                END;
            ");

        Alter.Column("SourceType").OnTable(Constants.TableTestSets).InSchema(Constants.SCHEMA)
            .AsString(255).NotNullable();
    }
}
