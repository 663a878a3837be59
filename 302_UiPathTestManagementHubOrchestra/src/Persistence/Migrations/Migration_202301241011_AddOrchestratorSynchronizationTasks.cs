/*
 * Creates the OrchestratorSynchronizationTasks table, holding a task id, optional parent task id,
 * test set execution id, integer status, tenant and last update time per row. It then applies the
 * helper's fast-Guid setup to the Guid key and adds three indexes that each lead with TenantId.
 * The index names live in fields so Up and Down refer to the same indexes. Down undoes the helper
 * setup first, then drops the indexes and finally the table.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202301241011)]
public class Migration_202301241011_AddOrchestratorSynchronizationTasks : Migration
{
    public override void Up()
    {
        Create.Table("OrchestratorSynchronizationTasks").InSchema("tmorch")
            .WithColumn("Id")
                .AsGuid()
                .PrimaryKey()
            .WithColumn("TaskId")
                .AsInt64()
                .NotNullable()
                .Unique()
            .WithColumn("ParentTaskId")
                .AsInt64()
                .Nullable()
            .WithColumn("TestSetExecutionId")
                .AsInt64()
                .NotNullable()
            .WithColumn("Status")
                .AsInt32()
                .NotNullable()
            .WithColumn("TenantId")
                .AsGuid()
                .NotNullable()
            .WithColumn("LastUpdated")
                .AsDateTime()
                .NotNullable();
        
        MigrationHelper.AddFastGuidForColumn(this, "tmorch", "OrchestratorSynchronizationTasks", "Id");
        
        Create.Index(_index1)
            .OnTable("OrchestratorSynchronizationTasks").InSchema("tmorch")
            .OnColumn("TenantId").Ascending()
            .OnColumn("TaskId").Ascending();
        
        Create.Index(_index2)
            .OnTable("OrchestratorSynchronizationTasks").InSchema("tmorch")
            .OnColumn("TenantId").Ascending()
            .OnColumn("ParentTaskId").Ascending();
        
        Create.Index(_index3)
            .OnTable("OrchestratorSynchronizationTasks").InSchema("tmorch")
            .OnColumn("TenantId").Ascending()
            .OnColumn("TestSetExecutionId").Ascending();
    }

    public override void Down()
    {
        // Runs in reverse of Up, so the helper's changes to Id are removed while the table still
        // exists.
        MigrationHelper.RemoveFastGuidForColumn(this, "tmorch", "OrchestratorSynchronizationTasks", "Id");

        Delete.Index(_index1).OnTable("OrchestratorSynchronizationTasks").InSchema("tmorch");
        Delete.Index(_index2).OnTable("OrchestratorSynchronizationTasks").InSchema("tmorch");
        Delete.Index(_index3).OnTable("OrchestratorSynchronizationTasks").InSchema("tmorch");
        Delete.Table("OrchestratorSynchronizationTasks").InSchema("tmorch");
    }

    private readonly string _index1 = "IX_OrchestratorSynchronizationTasks_TenantId_TaskId";
    private readonly string _index2 = "IX_OrchestratorSynchronizationTasks_TenantId_ParentTaskId";
    private readonly string _index3 = "IX_OrchestratorSynchronizationTasks_TenantId_TestSetExecutionId";
}
