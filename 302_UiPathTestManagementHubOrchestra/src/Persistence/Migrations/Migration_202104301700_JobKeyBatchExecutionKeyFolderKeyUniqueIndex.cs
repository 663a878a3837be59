/*
 * Up turns the tenant-scoped key indexes on test case executions and test set executions into
 * unique indexes on the same columns. It also adds a unique folder-key index. Down reverses these
 * steps and restores the plain indexes.
 */
using FluentMigrator;
using FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202104301700, TransactionBehavior.Default)]
public class Migration_202104301700_JobKeyBatchExecutionKeyFolderKeyUniqueIndex : Migration
{
    public override void Up()
    {
        // The old non-unique indexes cover the same columns, so they are dropped before the unique
        // replacements are created.
        Delete.Index()
            .OnTable("TestCaseExecutions").InSchema("tmorch")
            .OnColumns("JobKey", "TenantId");

        Delete.Index()
            .OnTable("TestSetExecutions").InSchema("tmorch")
            .OnColumns("BatchExecutionKey", "TenantId");

        // The filter leaves rows with a null FolderKey out of the index, so any number of them may
        // share a tenant.
        Create.Index()
            .OnTable("Folders").InSchema("tmorch")
            .OnColumn("FolderKey").Ascending()
            .OnColumn("TenantId").Ascending()
            .WithOptions().Filter("FolderKey IS NOT NULL")
            .Unique();

        // Creating this index fails if a tenant already has two rows with the same JobKey.
        Create.Index()
            .OnTable("TestCaseExecutions").InSchema("tmorch")
            .OnColumn("JobKey").Ascending()
            .OnColumn("TenantId").Ascending()
            .WithOptions().Unique();

        Create.Index()
            .OnTable("TestSetExecutions").InSchema("tmorch")
            .OnColumn("BatchExecutionKey").Ascending()
            .OnColumn("TenantId").Ascending()
            .WithOptions().Unique();
    }

    public override void Down()
    {
        Delete.Index()
            .OnTable("TestCaseExecutions").InSchema("tmorch")
            .OnColumns("JobKey", "TenantId");

        Delete.Index()
            .OnTable("TestSetExecutions").InSchema("tmorch")
            .OnColumns("BatchExecutionKey", "TenantId");

        Delete.Index()
            .OnTable("Folders").InSchema("tmorch")
            .OnColumns("FolderKey", "TenantId");

        Create.Index()
            .OnTable("TestCaseExecutions").InSchema("tmorch")
            .OnColumn("JobKey").Ascending()
            .OnColumn("TenantId").Ascending();

        Create.Index()
            .OnTable("TestSetExecutions").InSchema("tmorch")
            .OnColumn("BatchExecutionKey").Ascending()
            .OnColumn("TenantId").Ascending();
    }
}
