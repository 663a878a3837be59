/*
 * Moves the Projects table from the dbo.proj schema into tmcore with PascalCase column names. It
 * then swaps the old Projects_v view and its trigger for tmcore.ProjectsView and drops dbo.proj.
 * Down is empty.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
	[Tags("V1")]
	[Tags("Development", "Staging", "Production")]
    [Migration(202006171730)]
    public class Migration_202006171730_ProjectsObjectNames : Migration
    {
        public override void Up()
        {
            // The move is skipped when Projects is not in dbo.proj. The trigger and view are
            // dropped before the schema because a schema that holds objects cannot be dropped.
            // CREATE VIEW comes after GO because it must begin its own batch.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'Projects' and schema_id = SCHEMA_ID('dbo.proj'))
BEGIN
	EXEC sp_rename '[dbo.proj].Projects', 'Projects'
	EXEC sp_rename '[dbo.proj].Projects.[PK_Projects]', 'PK_Projects'

	ALTER SCHEMA tmcore TRANSFER [dbo.proj].[Projects]

	EXEC sp_rename 'tmcore.Projects.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.Projects.name', 'Name', 'COLUMN'
	EXEC sp_rename 'tmcore.Projects.project_prefix', 'ProjectPrefix', 'COLUMN'
	EXEC sp_rename 'tmcore.Projects.description', 'Description', 'COLUMN'
	EXEC sp_rename 'tmcore.Projects.created', 'Created', 'COLUMN'
	EXEC sp_rename 'tmcore.Projects.created_by', 'CreatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.Projects.updated', 'Updated', 'COLUMN'
	EXEC sp_rename 'tmcore.Projects.updated_by', 'UpdatedBy', 'COLUMN'
END
GO

IF OBJECT_ID('[dbo.proj].ReadOnlyView_Projects_v_Trigger_OnInsertOrUpdateOrDelete') IS NOT NULL
DROP TRIGGER [dbo.proj].ReadOnlyView_Projects_v_Trigger_OnInsertOrUpdateOrDelete
GO

IF OBJECT_ID('[dbo.proj].Projects_v') IS NOT NULL
DROP VIEW [dbo.proj].Projects_v
GO

CREATE VIEW [tmcore].ProjectsView
AS
SELECT
	[Id], [ProjectPrefix], [Name]
FROM
	[tmcore].Projects
GO

IF EXISTS (SELECT * FROM sys.schemas WHERE name = 'dbo.proj')
BEGIN
    DROP SCHEMA [dbo.proj]
END");
        }

        public override void Down()
        {
        }
    }
}
