using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201201][1905]

[Migration(202012011905L)]
public class Migration_202012011905_AddTenantIdFromProjectToTestExecution: AddTenantIdFromProjectMigrationBase
{
    /// <summary>
    /// The tenant id comes from the project, joined on TestExecutions.ProjectId.
    /// </summary>
    protected override string TableName => Constants.TableTestExecutions;

    protected override string SchemaName => Constants.SCHEMA;

    protected override string JoinColumnName => "ProjectId";
}
