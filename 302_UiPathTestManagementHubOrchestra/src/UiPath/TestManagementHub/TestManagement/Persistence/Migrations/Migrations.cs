/*
 * Defines FluentMigrator migrations that shape the tmorch schema in SQL Server. FluentMigrator
 * runs them in ascending order of their migration numbers, and each later one relies on the tables
 * left by the one before. The first moves the tables out of a schema literally named "dbo.orch"
 * and renames their snake_case columns to PascalCase. The second adds batch key and audit columns
 * to TestExecutions and fills them from TestSetExecutions. The third adds three unbounded text
 * columns. The fourth hands the BackgroundTasks table to a generic base class.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.Scheduler.FluentMigrator;
using UiPath.Scheduler.FluentMigrator.SqlServer;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Orchestrator.Domain;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// The number in the Migration attribute sets this migration's place in the run order, before every
/// other migration in this file.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202006171930)]
public class Migration_202006171930_OrchestratorObjectNames : Migration
{
    /// <summary>
    /// Each table block is guarded by IF EXISTS on the "dbo.orch" schema, so a table that is
    /// already moved is skipped. The schema is created through EXEC because CREATE SCHEMA must be
    /// the only statement in its batch. GO splits the script so that DROP SCHEMA runs in its own
    /// batch, and SQL Server refuses that drop while any object is still left in "dbo.orch".
    /// </summary>
    public override void Up()
    {
        // Move objects from dbo.orch to tmorch
        Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.schemas WHERE name = 'tmorch')
BEGIN
    EXEC ('CREATE SCHEMA [tmorch] AUTHORIZATION [dbo]')
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'Folders' and schema_id = SCHEMA_ID('dbo.orch'))
BEGIN
	EXEC sp_rename '[dbo.orch].Folders.[PK_Folders]', 'PK_Folders'
	EXEC sp_rename '[dbo.orch].Folders', 'Folders'

	ALTER SCHEMA tmorch TRANSFER [dbo.orch].[Folders]

	EXEC sp_rename 'tmorch.Folders.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmorch.Folders.display_name', 'DisplayName', 'COLUMN'
	EXEC sp_rename 'tmorch.Folders.is_active', 'IsActive', 'COLUMN'
	EXEC sp_rename 'tmorch.Folders.do_import', 'DoImport', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'TestCaseExecutions' and schema_id = SCHEMA_ID('dbo.orch'))
BEGIN
	EXEC sp_rename '[dbo.orch].TestCaseExecutions.[PK_TestCaseExecutions]', 'PK_TestCaseExecutions'
	EXEC sp_rename '[dbo.orch].TestCaseExecutions', 'TestCaseExecutions'

	ALTER SCHEMA tmorch TRANSFER [dbo.orch].[TestCaseExecutions]

	EXEC sp_rename 'tmorch.TestCaseExecutions.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCaseExecutions.job_key', 'JobKey', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCaseExecutions.test_set_execution_id', 'TestSetExecutionId', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCaseExecutions.unique_id', 'UniqueId', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCaseExecutions.app_version', 'AppVersion', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCaseExecutions.version_number', 'VersionNumber', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCaseExecutions.start_time', 'StartTime', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCaseExecutions.end_time', 'EndTime', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCaseExecutions.status', 'Status', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCaseExecutions.data_variation_identifier', 'DataVariationIdentifier', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'TestCases' and schema_id = SCHEMA_ID('dbo.orch'))
BEGIN
	EXEC sp_rename '[dbo.orch].TestCases.[PK_TestCases]', 'PK_TestCases'
	EXEC sp_rename '[dbo.orch].TestCases', 'TestCases'

	ALTER SCHEMA tmorch TRANSFER [dbo.orch].[TestCases]

	EXEC sp_rename 'tmorch.TestCases.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCases.project_id', 'ProjectId', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCases.automation_id', 'AutomationId', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCases.automation_test_case_name', 'AutomationTestCaseName', 'COLUMN'
	EXEC sp_rename 'tmorch.TestCases.automation_project_name', 'AutomationProjectName', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'TestExecutions' and schema_id = SCHEMA_ID('dbo.orch'))
BEGIN
	EXEC sp_rename '[dbo.orch].TestExecutions.[PK_TestExecutions]', 'PK_TestExecutions'
	EXEC sp_rename '[dbo.orch].TestExecutions', 'TestExecutions'

	ALTER SCHEMA tmorch TRANSFER [dbo.orch].[TestExecutions]

	EXEC sp_rename 'tmorch.TestExecutions.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmorch.TestExecutions.project_id', 'ProjectId', 'COLUMN'
	EXEC sp_rename 'tmorch.TestExecutions.test_set_execution_id', 'TestSetExecutionId', 'COLUMN'
	EXEC sp_rename 'tmorch.TestExecutions.created_by_test_case_execution_id', 'CreatedByTestCaseExecutionId', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'TestSetExecutions' and schema_id = SCHEMA_ID('dbo.orch'))
BEGIN
	EXEC sp_rename '[dbo.orch].TestSetExecutions.[PK_TestSetExecutions]', 'PK_TestSetExecutions'
	EXEC sp_rename '[dbo.orch].TestSetExecutions', 'TestSetExecutions'

	ALTER SCHEMA tmorch TRANSFER [dbo.orch].[TestSetExecutions]

	EXEC sp_rename 'tmorch.TestSetExecutions.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSetExecutions.name', 'Name', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSetExecutions.test_set_id', 'TestSetId', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSetExecutions.start_time', 'StartTime', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSetExecutions.end_time', 'EndTime', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSetExecutions.status', 'Status', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSetExecutions.trigger_type', 'TriggerType', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSetExecutions.folder_id', 'FolderId', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSetExecutions.BatchExecutionKey', 'BatchExecutionKey', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSetExecutions.SynchronizationComplete', 'SynchronizationComplete', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'TestSets' and schema_id = SCHEMA_ID('dbo.orch'))
BEGIN
	EXEC sp_rename '[dbo.orch].TestSets.[PK_TestSets]', 'PK_TestSets'
	EXEC sp_rename '[dbo.orch].TestSets', 'TestSets'

	ALTER SCHEMA tmorch TRANSFER [dbo.orch].[TestSets]

	EXEC sp_rename 'tmorch.TestSets.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSets.name', 'Name', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSets.description', 'Description', 'COLUMN'
	EXEC sp_rename 'tmorch.TestSets.source_type', 'SourceType', 'COLUMN'
END
GO

IF EXISTS (SELECT * FROM sys.schemas WHERE name = 'dbo.orch')
BEGIN
    DROP SCHEMA [dbo.orch]
END");
    }

    /// <summary>
    /// Moving tables between schemas and renaming columns has no scripted inverse, so any rollback
    /// that reaches this version stops with this exception.
    /// </summary>
    public override void Down()
    {
        throw new NotSupportedException("This migration cannot be reverted.");
    }
}

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202008251800)]
public class Migration_202008251800_TestExecution_AddColumns : Migration
{
    /// <summary>
    /// Up and Down both use these names, so each direction drops exactly the constraint the other
    /// one creates.
    /// </summary>
    private const string TestExecutionConstraintToDrop = "UQ_TestExecutions_TestSetExecutionId_ProjectId";
    private const string TestExecutionConstraintToCreate = "UQ_TestExecutions_BatchExecutionKey_ProjectId";

    public override void Up()
    {
        // The column is NOT NULL, so existing rows get Guid.Empty through the default; the SQL
        // below then finds those rows and replaces the value.
        Alter.Table("TestExecutions")
            .InSchema("tmorch")
            .AddColumn("BatchExecutionKey")
            .AsGuid()
            .NotNullable()
            .WithDefaultValue(Guid.Empty);

        // Both audit columns are nullable, so rows that already exist keep NULL here.
        Alter.Table("TestExecutions")
            .InSchema("tmorch")
            .AddColumn("Created")
            .AsDateTime()
            .Nullable();

        Alter.Table("TestExecutions")
            .InSchema("tmorch")
            .AddColumn("CreatedBy")
            .AsGuid()
            .Nullable();

        // Order matters. First, every set execution with an empty key that is not yet synchronized
        // is marked complete. The second update then gives all of those rows a fresh NEWID,
        // together with the ones that were already complete. Last, the join copies each set
        // execution's key onto its TestExecutions. For example, a set execution with an empty key
        // and SynchronizationComplete 0 becomes 1, then gets a new GUID, and its test executions
        // inherit that GUID. Test executions with no matching set execution keep Guid.Empty.
        Execute.Sql(@"
UPDATE tmorch.TestSetExecutions
SET SynchronizationComplete = 1
WHERE BatchExecutionKey = '00000000-0000-0000-0000-000000000000' and SynchronizationComplete = 0

UPDATE tmorch.TestSetExecutions
SET BatchExecutionKey = NEWID()
WHERE BatchExecutionKey = '00000000-0000-0000-0000-000000000000' and SynchronizationComplete = 1

UPDATE te
SET
	te.BatchExecutionKey = tse.BatchExecutionKey
FROM
	tmorch.TestExecutions te
	JOIN tmorch.TestSetExecutions tse on te.TestSetExecutionId = tse.Id");
        
        // The old uniqueness on (TestSetExecutionId, ProjectId) is dropped before the new one on
        // (BatchExecutionKey, ProjectId) is created, and that new constraint needs the keys copied
        // above.
        Delete.UniqueConstraint(TestExecutionConstraintToDrop)
            .FromTable("TestExecutions")
            .InSchema("tmorch");

        Create.UniqueConstraint(TestExecutionConstraintToCreate)
            .OnTable("TestExecutions")
            .WithSchema("tmorch")
            .Columns("BatchExecutionKey", "ProjectId");

        // After this drop, the database no longer ties TestSetExecutionId to a row in
        // TestSetExecutions.
        Delete.ForeignKey("FK_TestExecutions_test_set_execution_id_TestSetExecutions_id")
            .OnTable("TestExecutions")
            .InSchema("tmorch");
        
    }

    /// <summary>
    /// Steps run roughly in the reverse of Up. The values copied into BatchExecutionKey are lost,
    /// and the updates made to TestSetExecutions are not undone.
    /// </summary>
    public override void Down()
    {
        // The foreign key is restored on the same columns that Up released.
        this.CreateFk("tmorch", "FK_TestExecutions_test_set_execution_id_TestSetExecutions_id",  "TestExecutions",
                    "TestSetExecutionId", "TestSetExecutions", "Id");
        
        // The new constraint must be dropped before its BatchExecutionKey column can be deleted.
        Delete.UniqueConstraint(TestExecutionConstraintToCreate)
            .FromTable("TestExecutions")
            .InSchema("tmorch");

        Delete.Column("BatchExecutionKey")
            .FromTable("TestExecutions")
            .InSchema("tmorch");

        Delete.Column("Created")
            .FromTable("TestExecutions")
            .InSchema("tmorch");

        Delete.Column("CreatedBy")
            .FromTable("TestExecutions")
            .InSchema("tmorch");
        
        // The original constraint comes back last, on the columns that still exist.
        Create.UniqueConstraint(TestExecutionConstraintToDrop)
            .OnTable("TestExecutions")
            .WithSchema("tmorch")
            .Columns("TestSetExecutionId", "ProjectId");
    }
}


/// <summary>
/// AutoReversingMigration has FluentMigrator build Down from the expressions in Up, so rolling back
/// deletes these three columns.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202009211200)]
public class Migration_202009211200_TestCaseExecutions_AddColumns : AutoReversingMigration
{
    /// <summary>
    /// All three columns are nullable, so existing TestCaseExecutions rows need no backfill.
    /// </summary>
    public override void Up()
    {
        // note: at the moment (sept 2020) sql server columns do not implement the limit for nvarchars (they either 4000 limit or don't)
        Create.Column("InputArguments")
            .OnTable("TestCaseExecutions")
            .InSchema("tmorch")
            .AsString(int.MaxValue)
            .Nullable();

        // This uses the same unbounded size as InputArguments.
        Create.Column("OutputArguments")
            .OnTable("TestCaseExecutions")
            .InSchema("tmorch")
            .AsString(int.MaxValue)
            .Nullable();

        // This uses the same unbounded size as the other two columns.
        Create.Column("Info")
            .OnTable("TestCaseExecutions")
            .InSchema("tmorch")
            .AsString(int.MaxValue)
            .Nullable();
    }
}

/// <summary>
/// All of the migration logic is inherited from the generic base, with OrchestratorBackgroundTask
/// and two Guid? type arguments.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202210101300)]
[ExcludeFromCodeCoverage]
public class Migration_202210101300_AddScheduleIdColumnToBackgroundTasks : MigrationBackgroundTaskAddScheduleSupport<OrchestratorBackgroundTask, Guid?, Guid?>
{
    /// <summary>
    /// The table name and schema passed here tell the base class which table to change.
    /// </summary>
    public Migration_202210101300_AddScheduleIdColumnToBackgroundTasks()
        : base("BackgroundTasks", "tmorch")
    {
    }
}
