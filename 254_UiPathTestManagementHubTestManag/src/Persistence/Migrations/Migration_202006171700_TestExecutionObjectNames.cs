/*
 * Moves the Defects, ConnectorDefects, TestExecutions, TestCases and TestCaseLogs tables out of
 * the schema literally named dbo.tstexe into tmcore and renames their snake_case columns to
 * PascalCase. It then replaces the old read-only views and their triggers with tmcore views and
 * drops the emptied schema. Each table move sits behind an existence check, so a table that is
 * already gone is skipped instead of causing a failure. All work runs as one raw SQL script inside
 * Up, split into batches by GO. Down is empty, so a rollback leaves every move and rename in
 * place.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
	/// <summary>
	/// The two Tags attributes label this migration for tag-filtered runs. The Migration number
	/// sets its place in the ascending version order that the runner applies and records.
	/// </summary>
	[Tags("V1")]
	[Tags("Development", "Staging", "Production")]
    [Migration(202006171700)]
    public class Migration_202006171700_TestExecutionObjectNames : Migration
    {
        public override void Up()
        {
            // The schema name contains a dot, so object paths must bracket it as [dbo.tstexe],
            // while SCHEMA_ID takes it as a plain string. Columns are renamed only after ALTER
            // SCHEMA TRANSFER, which is why every column path starts with tmcore. TestCases is
            // renamed to TestCases_Exe, and its key to PK_TestCases_Exe, before the transfer so it
            // cannot clash with a tmcore TestCases table or its PK_TestCases key, because
            // constraint names must be unique within a schema. Each CREATE VIEW follows a GO
            // because it must open its own batch. The old triggers and views are dropped before
            // DROP SCHEMA, since SQL Server refuses to drop a schema that still holds objects.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'Defects' and schema_id = SCHEMA_ID('dbo.tstexe'))
BEGIN
	ALTER SCHEMA tmcore TRANSFER [dbo.tstexe].[Defects]

	EXEC sp_rename 'tmcore.Defects', 'Defects'

	EXEC sp_rename 'tmcore.Defects.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.Defects.name', 'Name', 'COLUMN'
	EXEC sp_rename 'tmcore.Defects.description', 'Description', 'COLUMN'
	EXEC sp_rename 'tmcore.Defects.priority', 'Priority', 'COLUMN'
	EXEC sp_rename 'tmcore.Defects.status', 'Status', 'COLUMN'
	EXEC sp_rename 'tmcore.Defects.created', 'Created', 'COLUMN'
	EXEC sp_rename 'tmcore.Defects.created_by', 'CreatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.Defects.updated', 'Updated', 'COLUMN'
	EXEC sp_rename 'tmcore.Defects.updated_by', 'UpdatedBy', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'ConnectorDefects' and schema_id = SCHEMA_ID('dbo.tstexe'))
BEGIN
	ALTER SCHEMA tmcore TRANSFER [dbo.tstexe].[ConnectorDefects]

	EXEC sp_rename 'tmcore.ConnectorDefects', 'ConnectorDefects'

	EXEC sp_rename 'tmcore.ConnectorDefects.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.ConnectorDefects.external_key', 'ExternalKey', 'COLUMN'
	EXEC sp_rename 'tmcore.ConnectorDefects.external_link', 'ExternalLink', 'COLUMN'
	EXEC sp_rename 'tmcore.ConnectorDefects.defect_id', 'DefectId', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'TestExecutions' and schema_id = SCHEMA_ID('dbo.tstexe'))
BEGIN
	ALTER SCHEMA tmcore TRANSFER [dbo.tstexe].[TestExecutions]

	EXEC sp_rename 'tmcore.TestExecutions', 'TestExecutions'

	EXEC sp_rename 'tmcore.TestExecutions.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.name', 'Name', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.description', 'Description', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.execution_start', 'ExecutionStart', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.execution_finished', 'ExecutionFinished', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.project_id', 'ProjectId', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.test_set_id', 'TestSetId', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.reporting_date', 'ReportingDate', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.source', 'Source', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.status', 'Status', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.created', 'Created', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.created_by', 'CreatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.updated', 'Updated', 'COLUMN'
	EXEC sp_rename 'tmcore.TestExecutions.updated_by', 'UpdatedBy', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'TestCases' and schema_id = SCHEMA_ID('dbo.tstexe'))
BEGIN
	EXEC sp_rename '[dbo.tstexe].TestCases', 'TestCases_Exe'
	EXEC sp_rename '[dbo.tstexe].TestCases_Exe.[PK_TestCases]', 'PK_TestCases_Exe'

	ALTER SCHEMA tmcore TRANSFER [dbo.tstexe].[TestCases_Exe]

	EXEC sp_rename 'tmcore.TestCases_Exe.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases_Exe.name', 'Name', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases_Exe.version', 'Version', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'TestCaseLogs' and schema_id = SCHEMA_ID('dbo.tstexe'))
BEGIN
	EXEC sp_rename '[dbo.tstexe].TestCaseLogs', 'TestCaseLogs'
	EXEC sp_rename '[dbo.tstexe].TestCaseLogs.[PK_TestCaseLogs]', 'PK_TestCaseLogs'

	ALTER SCHEMA tmcore TRANSFER [dbo.tstexe].[TestCaseLogs]

	EXEC sp_rename 'tmcore.TestCaseLogs.test_case_id', 'TestCaseId', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.test_execution_id', 'TestExecutionId', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.variation_id', 'VariationId', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.test_case_version', 'TestCaseVersion', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.test_execution_id_ext', 'TestExecutionIdExt', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.result', 'Result', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.has_error', 'HasError', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.execution_start', 'ExecutionStart', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.execution_end', 'ExecutionEnd', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.executed_by', 'ExecutedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.detail_link', 'DetailLink', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.test_step_logs', 'TestStepLogs', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCaseLogs.defect_id', 'DefectId', 'COLUMN'
END
GO

IF OBJECT_ID('[dbo.tstexe].ReadOnlyView_TestExecutions_v_Trigger_OnInsertOrUpdateOrDelete') IS NOT NULL
DROP TRIGGER [dbo.tstexe].ReadOnlyView_TestExecutions_v_Trigger_OnInsertOrUpdateOrDelete
GO

IF OBJECT_ID('[dbo.tstexe].TestExecutions_v') IS NOT NULL
DROP VIEW [dbo.tstexe].TestExecutions_v
GO

CREATE VIEW [tmcore].TestExecutionsView
AS
SELECT
	[Name], [ProjectId], [ExecutionStart], [ExecutionFinished]
FROM
	[tmcore].TestExecutions
GO

IF OBJECT_ID('[dbo.tstexe].ReadOnlyView_TestCaseLogs_v_Trigger_OnInsertOrUpdateOrDelete') IS NOT NULL
DROP TRIGGER [dbo.tstexe].ReadOnlyView_TestCaseLogs_v_Trigger_OnInsertOrUpdateOrDelete
GO

IF OBJECT_ID('[dbo.tstexe].TestCaseLogs_v') IS NOT NULL
DROP VIEW [dbo.tstexe].TestCaseLogs_v
GO

CREATE VIEW [tmcore].TestCaseLogsView
AS
SELECT
	[TestCaseId], [TestExecutionId], [TestCaseVersion], [Result], [ExecutionStart], [ExecutionEnd], [ExecutedBy]
FROM
	[tmcore].[TestCaseLogs]
GO

IF EXISTS (SELECT * FROM sys.schemas WHERE name = 'dbo.tstexe')
BEGIN
    DROP SCHEMA [dbo.tstexe]
END");
        }

        /// <summary>
        /// Down makes no changes, so rolling back past this version leaves the tables in tmcore
        /// under their new names.
        /// </summary>
        public override void Down()
        {
        }
    }
}
