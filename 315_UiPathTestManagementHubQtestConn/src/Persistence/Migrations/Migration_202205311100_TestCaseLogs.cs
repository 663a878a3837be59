/*
 * Creates the tmqtest.TestCaseLogs table, which records, for each connection and tenant, which
 * qTest test run and test case version belong to a given test case, variation and test execution.
 * Up creates the table, applies AddFastGuidForColumn to Id and adds a four-column unique index,
 * and Down reverses these steps in order.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202205311100)]
public class Migration_202205311100_TestCaseLogs : Migration
{
    private const string UniqueIndexConnectionTestCaseLogs = "UX_TmTestCaseLogIdConnectionId";

    private readonly string Id = nameof(Id);
    public override void Up()
    {
        Create.Table("TestCaseLogs").InSchema("tmqtest")
            .WithColumn(Id).AsGuid().NotNullable().PrimaryKey()
            .WithColumn("ConnectionId").AsGuid().NotNullable()
            .WithColumn("TmTestCaseId").AsGuid().NotNullable()
            .WithColumn("VariationId").AsString().NotNullable().WithDefaultValue(string.Empty)
            .WithColumn("QtestTestRunId").AsInt32().NotNullable()
            .WithColumn("QtestTestCaseVersionId").AsInt32().NotNullable()
            .WithColumn("TmTestExecutionId").AsGuid().NotNullable()
            .WithColumn("TenantId").AsGuid().NotNullable();

        MigrationHelper.AddFastGuidForColumn(this, "tmqtest",
            "TestCaseLogs", Id);

        // One row is allowed per connection, test case, variation and execution. Migration
        // 202302261255 later drops this index by name and replaces it with one that also includes
        // RunId.
        Create.Index(UniqueIndexConnectionTestCaseLogs)
            .OnTable("TestCaseLogs")
            .InSchema("tmqtest")
            .OnColumn("ConnectionId").Unique()
            .OnColumn("TmTestCaseId").Unique()
            .OnColumn("VariationId").Unique()
            .OnColumn("TmTestExecutionId").Unique();
    }

    public override void Down()
    {
        Delete.Index(UniqueIndexConnectionTestCaseLogs)
            .OnTable("TestCaseLogs")
            .InSchema("tmqtest");

        MigrationHelper.RemoveFastGuidForColumn(this, "tmqtest",
            "TestCaseLogs", Id);

        Delete.Table("TestCaseLogs").InSchema("tmqtest");
    }
}
