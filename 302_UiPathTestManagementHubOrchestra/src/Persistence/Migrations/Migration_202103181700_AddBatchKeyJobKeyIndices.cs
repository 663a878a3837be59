/*
 * Adds two composite indexes, each led by a key column and followed by TenantId; as an
 * AutoReversingMigration, its rollback drops them.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Migration(202103181700)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202103181700_AddBatchKeyJobKeyIndices : AutoReversingMigration
{
    public override void Up()
    {
        // With JobKey leading, lookups by JobKey alone or by JobKey and TenantId can seek; lookups
        // by TenantId alone cannot.
        Create.Index().OnTable("TestCaseExecutions").InSchema("tmorch")
            .OnColumn("JobKey").Ascending().OnColumn("TenantId")
            .Ascending();
        Create.Index().OnTable("TestSetExecutions").InSchema("tmorch")
            .OnColumn("BatchExecutionKey").Ascending()
            .OnColumn("TenantId").Ascending();
    }
}
