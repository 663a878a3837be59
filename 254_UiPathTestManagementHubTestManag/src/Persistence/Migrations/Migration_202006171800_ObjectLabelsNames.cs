/*
 * Moves the ObjectLabels table from the schema named dbo.label into tmcore, renames its snake_case
 * columns to PascalCase, and then drops dbo.label. Down is empty, so a rollback changes nothing.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
	[Tags("V1")]
	[Tags("Development", "Staging", "Production")]
    [Migration(202006171800)]
    public class Migration_202006171800_ObjectLabelsNames : Migration
    {
        public override void Up()
        {
            // The existence check turns the table move into a no-op when ObjectLabels is not in
            // dbo.label. The column renames use tmcore paths because they run after the transfer.
            // The schema drop runs last, in its own batch, because SQL Server refuses to drop a
            // schema that still holds objects.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'ObjectLabels' and schema_id = SCHEMA_ID('dbo.label'))
BEGIN
	EXEC sp_rename '[dbo.label].ObjectLabels', 'ObjectLabels'
	EXEC sp_rename '[dbo.label].ObjectLabels.[PK_ObjectLabels]', 'PK_ObjectLabels'

	ALTER SCHEMA tmcore TRANSFER [dbo.label].[ObjectLabels]

	EXEC sp_rename 'tmcore.ObjectLabels.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.ObjectLabels.object_id', 'ObjectId', 'COLUMN'
	EXEC sp_rename 'tmcore.ObjectLabels.project_id', 'ProjectId', 'COLUMN'
	EXEC sp_rename 'tmcore.ObjectLabels.object_type', 'ObjectType', 'COLUMN'
	EXEC sp_rename 'tmcore.ObjectLabels.name', 'Name', 'COLUMN'
	EXEC sp_rename 'tmcore.ObjectLabels.description', 'Description', 'COLUMN'
	EXEC sp_rename 'tmcore.ObjectLabels.created', 'Created', 'COLUMN'
	EXEC sp_rename 'tmcore.ObjectLabels.created_by', 'CreatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.ObjectLabels.updated', 'Updated', 'COLUMN'
	EXEC sp_rename 'tmcore.ObjectLabels.updated_by', 'UpdatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.ObjectLabels.system_label', 'SystemLabel', 'COLUMN'
END
GO

IF EXISTS (SELECT * FROM sys.schemas WHERE name = 'dbo.label')
BEGIN
    DROP SCHEMA [dbo.label]
END");
        }

        public override void Down()
        {
        }
    }
}
