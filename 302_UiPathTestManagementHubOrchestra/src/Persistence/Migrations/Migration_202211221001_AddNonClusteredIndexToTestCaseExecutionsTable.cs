/*
 * Adds a named composite index on test case executions over tenant, unique id, test set execution
 * and data variation identifier; Down drops it by that name.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202211221001L)]
public class Migration_202211221001_AddNonClusteredIndexToTestCaseExecutionsTable : Migration
{
    public override void Down()
    {
        Delete.Index(_indexName).OnTable("TestCaseExecutions").InSchema("tmorch");
    }

    public override void Up()
    {   
        // TenantId leads, so tenant-scoped queries can seek on it; later columns help only when
        // earlier ones are also constrained.
        Create.Index(_indexName)
            .OnTable("TestCaseExecutions").InSchema("tmorch")
            .OnColumn("TenantId").Ascending()
            .OnColumn("UniqueId").Ascending()
            .OnColumn("TestSetExecutionId").Ascending()
            .OnColumn("DataVariationIdentifier").Ascending();
    }
    
    private readonly string _indexName = $"IX_TestCaseExecutions_TenantId_UniqueId_TestSetExecutionId_DataVariationIdentifier";
}
