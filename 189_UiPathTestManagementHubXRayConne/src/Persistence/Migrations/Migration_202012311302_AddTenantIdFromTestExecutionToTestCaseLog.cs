/*
 * Same base as migration 202012311301, but it targets tmxray.TestCaseLogs with source
 * tmxray.TestExecutions. The join matches TestExecutionId against TmTestExecutionId, not the
 * execution's own Id. Its number runs it next, so the chain goes Connections, TestExecutions,
 * TestCaseLogs.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202012311302)]
    public class Migration_202012311302_AddTenantIdFromTestExecutionToTestCaseLog : AddTenantIdFromSourceMigrationBase
    {
        protected override string TableName => "TestCaseLogs";
        protected override string SchemaName => "tmxray";
        protected override string JoinColumnName => "TestExecutionId";
        protected override string SourceSchemaName => "tmxray";
        protected override string SourceTableName => "TestExecutions";
        protected override string SourceJoinColumnName => "TmTestExecutionId";
    }
}
