/*
 * Adds two required columns, BatchExecutionKey and SynchronizationComplete, to TestSetExecutions
 * in a way that works on a table that already holds rows.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202006101335)]
public class Migration_202006101335_TestSetExecutions_AddSynchronizationComplete : Migration
{
    private const string OrchSchema = "dbo.orch";

    public override void Up()
    {
        // The column starts out nullable so it can be added to existing rows. The update fills
        // those rows, and the next step makes the column NOT NULL, which would fail if any null
        // were left.
        Alter.Table("TestSetExecutions").InSchema(OrchSchema)
            .AddColumn("BatchExecutionKey")
            .AsGuid()
            .Nullable();

        // The schema name is written literally here, so this SQL does not follow the OrchSchema
        // constant.
        Execute.Sql(@"
                UPDATE
                    [dbo.orch].TestSetExecutions
                SET
                    BatchExecutionKey = CAST(CAST(0 AS BINARY) AS UNIQUEIDENTIFIER)
                WHERE BatchExecutionKey IS NULL");

        Alter.Table("TestSetExecutions").InSchema(OrchSchema)
            .AlterColumn("BatchExecutionKey")
            .AsGuid()
            .NotNullable();

        Alter.Table("TestSetExecutions").InSchema(OrchSchema)
            .AddColumn("SynchronizationComplete")
            .AsBoolean()
            .NotNullable()
            .WithDefaultValue(false);
    }

    public override void Down()
    {
        Delete.Column("BatchExecutionKey").FromTable("TestSetExecutions").InSchema(OrchSchema);
        // The default constraint added by WithDefaultValue is dropped first, because SQL Server
        // refuses to drop a column that a default constraint is bound to.
        Delete.DefaultConstraint().OnTable("TestSetExecutions").InSchema(OrchSchema).OnColumn("SynchronizationComplete");
        Delete.Column("SynchronizationComplete").FromTable("TestSetExecutions").InSchema(OrchSchema);
    }
}
