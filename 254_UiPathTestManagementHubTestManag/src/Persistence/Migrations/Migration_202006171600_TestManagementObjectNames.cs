/*
 * Moves the test management tables out of the dbo.tstmng schema into a tmcore schema and renames
 * the tables and their snake_case columns to PascalCase. It then replaces an old test case view
 * with a new one in tmcore and removes dbo.tstmng. Everything runs as one SQL string from Up, and
 * each move is guarded by an existence check. Down refuses rollback, so the moved and renamed
 * objects stay in place once applied.
 */
using System;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// The runner orders migrations by this number, so this step runs after the earlier Testcases
/// changes, which still address the table in dbo.tstmng.
/// </summary>
[Migration(202006171600)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202006171600_TestManagementObjectNames : Migration
{
    /// <summary>
    /// Order matters inside the script. tmcore is created first so that every ALTER SCHEMA TRANSFER
    /// has a target. Each table is renamed before its columns, because the column renames address
    /// the table by its new name: 'tmcore.TestSteps.id' only resolves after Teststeps has become
    /// TestSteps. If dbo.tstmng does not exist, SCHEMA_ID returns NULL, no sys.objects row matches,
    /// and every move block is skipped.
    /// </summary>
    public override void Up()
    {
        // CREATE SCHEMA goes through EXEC because it must be the first statement of its batch. The
        // GO separators split the script into batches, since CREATE VIEW must also stand alone in
        // its batch. The new view derives type for each row: a NULL AutomationId gives 'manual'
        // and any value gives 'automated'. The final DROP SCHEMA only succeeds when dbo.tstmng is
        // empty, so any object left there beyond the moved tables and the dropped trigger and view
        // makes that statement fail.
        Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.schemas WHERE name = 'tmcore')
BEGIN
    EXEC ('CREATE SCHEMA [tmcore] AUTHORIZATION [dbo]')
END

IF EXISTS(SELECT 1 FROM sys.objects WHERE name = 'Teststeps' and schema_id = SCHEMA_ID('dbo.tstmng'))
BEGIN
	ALTER SCHEMA tmcore TRANSFER [dbo.tstmng].[Teststeps]

	EXEC sp_rename 'tmcore.Teststeps', 'TestSteps'

	EXEC sp_rename 'tmcore.TestSteps.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSteps.test_case_id', 'TestCaseId', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSteps.order_no', 'OrderNo', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSteps.action_type', 'ActionType', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSteps.description', 'Description', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSteps.expected_result', 'ExpectedResult', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSteps.clipboard_data', 'ClipboardData', 'COLUMN'
END

IF EXISTS(SELECT 1 FROM sys.objects WHERE name = 'ProjectSettings' and schema_id = SCHEMA_ID('dbo.tstmng'))
BEGIN
	ALTER SCHEMA tmcore TRANSFER [dbo.tstmng].[ProjectSettings]

	EXEC sp_rename 'tmcore.ProjectSettings.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.ProjectSettings.project_id', 'ProjectId', 'COLUMN'
	EXEC sp_rename 'tmcore.ProjectSettings.project_prefix', 'ProjectPrefix', 'COLUMN'
	EXEC sp_rename 'tmcore.ProjectSettings.max_number_of_teststeps', 'MaxNumberOfTestSteps', 'COLUMN'
	EXEC sp_rename 'tmcore.ProjectSettings.objkey_sequence', 'ObjKeySequence', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'Requirements' and schema_id = SCHEMA_ID('dbo.tstmng'))
BEGIN
	ALTER SCHEMA tmcore TRANSFER [dbo.tstmng].[Requirements]

	EXEC sp_rename 'tmcore.Requirements', 'Requirements'

	EXEC sp_rename 'tmcore.Requirements.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.Requirements.objkey', 'ObjKey', 'COLUMN'
	EXEC sp_rename 'tmcore.Requirements.name', 'Name', 'COLUMN'
	EXEC sp_rename 'tmcore.Requirements.description', 'Description', 'COLUMN'
	EXEC sp_rename 'tmcore.Requirements.container_id', 'ContainerId', 'COLUMN'
	EXEC sp_rename 'tmcore.Requirements.foreign_ref', 'ForeignRef', 'COLUMN'
	EXEC sp_rename 'tmcore.Requirements.connector_requirement_id', 'ConnectorRequirementId', 'COLUMN'
	EXEC sp_rename 'tmcore.Requirements.created', 'Created', 'COLUMN'
	EXEC sp_rename 'tmcore.Requirements.created_by', 'CreatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.Requirements.updated', 'Updated', 'COLUMN'
	EXEC sp_rename 'tmcore.Requirements.updated_by', 'UpdatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.Requirements.project_id', 'ProjectId', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'Testsets' and schema_id = SCHEMA_ID('dbo.tstmng'))
BEGIN
	ALTER SCHEMA tmcore TRANSFER [dbo.tstmng].[Testsets]

	EXEC sp_rename 'tmcore.Testsets', 'TestSets'

	EXEC sp_rename 'tmcore.TestSets.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSets.objkey', 'ObjKey', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSets.version', 'Version', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSets.name', 'Name', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSets.description', 'Description', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSets.created', 'Created', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSets.created_by', 'CreatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSets.updated', 'Updated', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSets.updated_by', 'UpdatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSets.project_id', 'ProjectId', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'Testcases' and schema_id = SCHEMA_ID('dbo.tstmng'))
BEGIN
	ALTER SCHEMA tmcore TRANSFER [dbo.tstmng].[Testcases]

	EXEC sp_rename 'tmcore.Testcases', 'TestCases'

	EXEC sp_rename 'tmcore.TestCases.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.objkey', 'ObjKey', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.version', 'Version', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.name', 'Name', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.input_params', 'InputParams', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.description', 'Description', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.automation_id', 'AutomationId', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.automation_test_case_name', 'AutomationTestCaseName', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.automation_project_name', 'AutomationProjectName', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.container_id', 'ContainerId', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.created', 'Created', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.created_by', 'CreatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.updated', 'Updated', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.updated_by', 'UpdatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.TestCases.project_id', 'ProjectId', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'RequirementTestCaseAssignments' and schema_id = SCHEMA_ID('dbo.tstmng'))
BEGIN
	ALTER SCHEMA tmcore TRANSFER [dbo.tstmng].[RequirementTestCaseAssignments]

	EXEC sp_rename 'tmcore.RequirementTestCaseAssignments', 'RequirementTestCaseAssignments'

	EXEC sp_rename 'tmcore.RequirementTestCaseAssignments.requirement_id', 'RequirementId', 'COLUMN'
	EXEC sp_rename 'tmcore.RequirementTestCaseAssignments.test_case_id', 'TestCaseId', 'COLUMN'
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'TestSetTestCaseAssignments' and schema_id = SCHEMA_ID('dbo.tstmng'))
BEGIN
	ALTER SCHEMA tmcore TRANSFER [dbo.tstmng].[TestSetTestCaseAssignments]

	EXEC sp_rename 'tmcore.TestSetTestCaseAssignments', 'TestSetTestCaseAssignments'

	EXEC sp_rename 'tmcore.TestSetTestCaseAssignments.test_set_id', 'TestSetId', 'COLUMN'
	EXEC sp_rename 'tmcore.TestSetTestCaseAssignments.test_case_id', 'TestCaseId', 'COLUMN'
END
GO

IF OBJECT_ID('[dbo.tstmng].ReadOnlyView_Testcases_v_Trigger_OnInsertOrUpdateOrDelete') IS NOT NULL
DROP TRIGGER [dbo.tstmng].[ReadOnlyView_Testcases_v_Trigger_OnInsertOrUpdateOrDelete]
GO

IF OBJECT_ID('[dbo.tstmng].Testcases_v') IS NOT NULL
DROP VIEW [dbo.tstmng].Testcases_v
GO

CREATE VIEW [tmcore].TestCasesView
AS
SELECT [Id], [Name],
	CASE
		WHEN AutomationId IS NULL THEN 'manual'
		ELSE 'automated'
	END AS [type]
FROM
	[tmcore].TestCases
GO

IF EXISTS (SELECT * FROM sys.schemas WHERE name = 'dbo.tstmng')
BEGIN
    DROP SCHEMA [dbo.tstmng]
END");
    }

    /// <summary>
    /// Rolling back throws, so the moves and renames cannot be reverted through the migration
    /// runner.
    /// </summary>
    public override void Down() => throw new NotSupportedException();
}
