using System.Collections.Generic;
using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20210128][1430]

[Migration(202101281430L)]
public class Migration_202101281430_FastGuidForOrchestrator : FastGuidMigrationBase
{
    protected override string SchemaName => Constants.SCHEMA;

    /// <summary>
    /// Each entry maps a table name to a pair of values passed to the base. The first value names a
    /// default constraint, and TestExecutions leaves both at their default.
    /// </summary>
    protected override Dictionary<string, (string, bool)> Tables => new()
    {
        { Constants.TableLinkedTestSets, ("DF_LinkedTestSets_Id", default) },
        { Constants.TableTestExecutions, (default, default) },
    };
}
