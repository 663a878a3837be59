using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201201][1903]

[Migration(202012011903L)]
public class Migration_202012011903_AddTenantIdFromTestSetExecutionToTestCaseExecution : AddTenantIdFromSourceMigrationBase
{
    /// <summary>
    /// This depends on the earlier migration that has already given TestSetExecutions a tenant id,
    /// since it copies through TestSetExecutionId.
    /// </summary>
    protected override string TableName => Constants.TableTestCaseExecutions;

    protected override string SchemaName => Constants.SCHEMA;

    protected override string JoinColumnName => "TestSetExecutionId";

    protected override string SourceSchemaName => Constants.SCHEMA;

    protected override string SourceTableName => Constants.TableTestSetExecutions;

    protected override string SourceJoinColumnName => "Id";
}
