/*
 * Adds a non-nullable IsReExecutionRunning flag to test set executions with default false; Down
 * drops it.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202302201050)]
public class Migration_202302201050_AddIsReExecutionRunningToTestSetExecutionsTable : Migration
{
    public override void Up()
    {        
        // The default lets a NOT NULL column be added to a table that already has rows, which all
        // start as false.
        Create.Column("IsReExecutionRunning")
            .OnTable("TestSetExecutions").InSchema("tmorch")
            .AsBoolean().NotNullable().WithDefaultValue(false);
    }
    
    public override void Down()
    {
        Delete.Column("IsReExecutionRunning").FromTable("TestSetExecutions").InSchema("tmorch");
    }
}   
