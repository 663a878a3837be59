using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201201][1904]

[Migration(202012011904L)]
public class Migration_202012011904_AddTenantIdFromProjectToTestCase: AddTenantIdFromProjectMigrationBase
{
    /// <summary>
    /// The tenant id comes from the project, joined on TestCases.ProjectId.
    /// </summary>
    protected override string TableName => Constants.TableTestCases;

    protected override string SchemaName => Constants.SCHEMA;

    protected override string JoinColumnName => "ProjectId";
}
