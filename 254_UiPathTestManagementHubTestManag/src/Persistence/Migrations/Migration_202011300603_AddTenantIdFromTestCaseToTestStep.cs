/*
 * Uses AddTenantIdFromSourceMigrationBase, which names its source table explicitly, so
 * tmcore.TestSteps.TestCaseId joins to tmcore.TestCases.Id. Version order places this migration
 * after 202011300602, the one that targets TestCases.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011300603)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011300603_AddTenantIdFromTestCaseToTestStep : AddTenantIdFromSourceMigrationBase
    {
        protected override string TableName => "TestSteps";

        protected override string SchemaName => "tmcore";

        protected override string JoinColumnName => "TestCaseId";

        protected override string SourceSchemaName => "tmcore";

        protected override string SourceTableName => "TestCases";

        protected override string SourceJoinColumnName => "Id"; // Primary Key / ID column of TestCase
    }
}
