/*
 * Adds a nullable boolean SynchronizationComplete column to test case executions with a default of
 * false; Down drops it.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202302021459)]
public class Migration_202302021459_AddSyncCompleteColumnToTestCaseExecutionsTable : Migration
{
    public override void Up()
    {        
        // Nullable, so readers must handle NULL besides true and false; the default applies to
        // inserts that omit it.
        Create.Column("SynchronizationComplete")
            .OnTable("TestCaseExecutions").InSchema("tmorch")
            .AsBoolean().Nullable().WithDefaultValue(false);
    }
    
    public override void Down()
    {
        Delete.Column("SynchronizationComplete").FromTable("TestCaseExecutions").InSchema("tmorch");
    }
}   
