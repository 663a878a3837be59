/*
 * Creates the tmqtest.TestExecutions table, which pairs a qTest test suite id with a test
 * execution id for each connection and tenant. Up creates the table, applies AddFastGuidForColumn
 * to its key and then adds a unique index, and Down removes these in reverse order.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202205311000)]
public class Migration_202205311000_TestExecutions : Migration
{
    private const string UniqueIndexConnectionTestExecution = "UX_TmTestExecutionIdConnectionId";

    /// <summary>
    /// Holds the string "Id" and is used as the key column name in the table, the
    /// AddFastGuidForColumn call and its removal, so all three always name the same column.
    /// </summary>
    private readonly string Id = nameof(Id);
    public override void Up()
    {
        Create.Table("TestExecutions").InSchema("tmqtest")
            .WithColumn(Id).AsGuid().NotNullable().PrimaryKey()
            .WithColumn("ConnectionId").AsGuid().NotNullable()
            .WithColumn("QtestTestSuiteId").AsInt32().NotNullable()
            .WithColumn("TmTestExecutionId").AsGuid().NotNullable()
            .WithColumn("TenantId").AsGuid().NotNullable();

        MigrationHelper.AddFastGuidForColumn(this, "tmqtest",
            "TestExecutions", Id);

        // The unique key allows each test execution only once per connection, though the same
        // execution may appear under other connections.
        Create.Index(UniqueIndexConnectionTestExecution)
            .OnTable("TestExecutions")
            .InSchema("tmqtest")
            .OnColumn("ConnectionId").Unique()
            .OnColumn("TmTestExecutionId").Unique();
    }

    public override void Down()
    {
        Delete.Index(UniqueIndexConnectionTestExecution)
            .OnTable("TestExecutions")
            .InSchema("tmqtest");

        MigrationHelper.RemoveFastGuidForColumn(this, "tmqtest",
            "TestExecutions", Id);

        Delete.Table("TestExecutions").InSchema("tmqtest");
    }
}
