/*
 * FluentMigrator migration that moves the reporting tables out of a schema literally named dbo.rep
 * into a new tmrep schema. It renames their snake_case columns to PascalCase and replaces the old
 * view and its trigger with tmrep.ExecutionResultsView. It then drops the old schema. Down is not
 * supported, so this migration cannot be rolled back.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006172130)]
    public class Migration_202006172130_ReportingObjectNames : Migration
    {
        public override void Up()
        {
            // The existence checks let the script run on databases where the old tables, trigger
            // or view are absent. Each table is renamed inside dbo.rep and only then transferred,
            // so its column renames address it through tmrep. GO splits batches because SQL Server
            // requires CREATE VIEW to start its own batch. DROP SCHEMA fails if any object is
            // still left in dbo.rep.
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.schemas WHERE name = 'tmrep')
BEGIN
    EXEC ('CREATE SCHEMA [tmrep] AUTHORIZATION [dbo]')
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'ProjectSummaries' and schema_id = SCHEMA_ID('dbo.rep'))
BEGIN
	EXEC sp_rename '[dbo.rep].ProjectSummaries.[PK_ProjectSummaries]', 'PK_ProjectSummaries'
	EXEC sp_rename '[dbo.rep].ProjectSummaries', 'ProjectSummaries'

	ALTER SCHEMA tmrep TRANSFER [dbo.rep].[ProjectSummaries]

	EXEC sp_rename 'tmrep.ProjectSummaries.id', 'Id', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'ExecutionResults' and schema_id = SCHEMA_ID('dbo.rep'))
BEGIN
	EXEC sp_rename '[dbo.rep].ExecutionResults.[PK_ExecutionResults]', 'PK_ExecutionResults'
	EXEC sp_rename '[dbo.rep].ExecutionResults', 'ExecutionResults'

	ALTER SCHEMA tmrep TRANSFER [dbo.rep].[ExecutionResults]

	EXEC sp_rename 'tmrep.ExecutionResults.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmrep.ExecutionResults.project_id', 'ProjectId', 'COLUMN'
	EXEC sp_rename 'tmrep.ExecutionResults.passed', 'Passed', 'COLUMN'
	EXEC sp_rename 'tmrep.ExecutionResults.failed', 'Failed', 'COLUMN'
	EXEC sp_rename 'tmrep.ExecutionResults.no_result', 'NoResult', 'COLUMN'
	EXEC sp_rename 'tmrep.ExecutionResults.not_executed', 'NotExecuted', 'COLUMN'
	EXEC sp_rename 'tmrep.ExecutionResults.execution_finished', 'ExecutionFinished', 'COLUMN'
	EXEC sp_rename 'tmrep.ExecutionResults.execution_start', 'ExecutionStart', 'COLUMN'
	EXEC sp_rename 'tmrep.ExecutionResults.reporting_date', 'ReportingDate', 'COLUMN'
END
GO

IF OBJECT_ID('[dbo.rep].ReadOnlyView_ExecutionResults_v_Trigger_OnInsertOrUpdateOrDelete') IS NOT NULL
DROP TRIGGER [dbo.rep].ReadOnlyView_ExecutionResults_v_Trigger_OnInsertOrUpdateOrDelete
GO

IF OBJECT_ID('[dbo.rep].ExecutionResults_v') IS NOT NULL
DROP VIEW [dbo.rep].ExecutionResults_v
GO

CREATE VIEW [tmrep].ExecutionResultsView
AS
SELECT
	[ProjectId], [Passed], [Failed], [NoResult], [ReportingDate]
FROM [tmrep].ExecutionResults
GO

IF EXISTS (SELECT * FROM sys.schemas WHERE name = 'dbo.rep')
BEGIN
    DROP SCHEMA [dbo.rep]
END");
        }

        /// <summary>
        /// Throwing stops any rollback that reaches this version.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
