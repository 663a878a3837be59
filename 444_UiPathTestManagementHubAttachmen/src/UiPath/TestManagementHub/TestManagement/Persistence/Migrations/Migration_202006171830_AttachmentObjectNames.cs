/*
 * Moves the Attachments table out of the schema named 'dbo.attch', whose name contains a dot, into
 * a 'tmatt' schema and drops the old schema. On the way it renames the primary key and turns the
 * snake_case columns into PascalCase names. Each step is guarded by an existence check, so on a
 * database without the old schema the table moves are skipped. Down throws, so this migration
 * cannot be rolled back.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// Rename objects with dots in their name.
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202006171830)]
    public class Migration_202006171830_AttachmentObjectNames : Migration
    {
        /// <inheritdoc />
        public override void Up()
        {
            // CREATE SCHEMA must be the only statement in its batch, so it is wrapped in EXEC.
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.schemas WHERE name = 'tmatt')
BEGIN
    EXEC ('CREATE SCHEMA [tmatt] AUTHORIZATION [dbo]')
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'Attachments' and schema_id = SCHEMA_ID('dbo.attch'))
BEGIN
	EXEC sp_rename '[dbo.attch].Attachments', 'Attachments'
	EXEC sp_rename '[dbo.attch].Attachments.[PK_Attachments]', 'PK_Attachments'

	ALTER SCHEMA tmatt TRANSFER [dbo.attch].[Attachments]

	EXEC sp_rename 'tmatt.Attachments.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmatt.Attachments.object_id', 'ObjectId', 'COLUMN'
	EXEC sp_rename 'tmatt.Attachments.location', 'Location', 'COLUMN'
	EXEC sp_rename 'tmatt.Attachments.file_name', 'FileName', 'COLUMN'
	EXEC sp_rename 'tmatt.Attachments.file_extension', 'FileExtension', 'COLUMN'
	EXEC sp_rename 'tmatt.Attachments.file_size', 'FileSize', 'COLUMN'
	EXEC sp_rename 'tmatt.Attachments.object_type', 'ObjectType', 'COLUMN'
	EXEC sp_rename 'tmatt.Attachments.source', 'Source', 'COLUMN'
	EXEC sp_rename 'tmatt.Attachments.is_active', 'IsActive', 'COLUMN'
	EXEC sp_rename 'tmatt.Attachments.created', 'Created', 'COLUMN'
	EXEC sp_rename 'tmatt.Attachments.created_by', 'CreatedBy', 'COLUMN'
	EXEC sp_rename 'tmatt.Attachments.correlation_id', 'CorrelationId', 'COLUMN'
END
GO

IF EXISTS (SELECT * FROM sys.schemas WHERE name = 'dbo.attch')
BEGIN
    DROP SCHEMA [dbo.attch]
END");
        }

        /// <inheritdoc />
        public override void Down()
        {
            // Rolling back is unsupported and stops the rollback here.
            throw new System.NotSupportedException();
        }
    }
}
