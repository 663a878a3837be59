/*
 * Moves the Connectors table from the schema named dbo.conn into tmcore with PascalCase columns,
 * then drops dbo.conn. Down is empty.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
	[Tags("V1")]
	[Tags("Development", "Staging", "Production")]
    [Migration(202006172230)]
    public class Migration_202006172230_ConnectorObjectNames : Migration
    {
        public override void Up()
        {
            // This block is skipped when Connectors is not in dbo.conn. The key and table renames
            // run while the objects are still under [dbo.conn], so their paths use that bracketed
            // name. The column renames come after the transfer and use tmcore paths.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'Connectors' and schema_id = SCHEMA_ID('dbo.conn'))
BEGIN
	EXEC sp_rename '[dbo.conn].Connectors.[PK_Connectors]', 'PK_Connectors'
	EXEC sp_rename '[dbo.conn].Connectors', 'Connectors'

	ALTER SCHEMA tmcore TRANSFER [dbo.conn].[Connectors]

	EXEC sp_rename 'tmcore.Connectors.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmcore.Connectors.name', 'Name', 'COLUMN'
	EXEC sp_rename 'tmcore.Connectors.description', 'Description', 'COLUMN'
	EXEC sp_rename 'tmcore.Connectors.type', 'Type', 'COLUMN'
	EXEC sp_rename 'tmcore.Connectors.project_id', 'ProjectId', 'COLUMN'
	EXEC sp_rename 'tmcore.Connectors.created', 'Created', 'COLUMN'
	EXEC sp_rename 'tmcore.Connectors.created_by', 'CreatedBy', 'COLUMN'
	EXEC sp_rename 'tmcore.Connectors.updated', 'Updated', 'COLUMN'
	EXEC sp_rename 'tmcore.Connectors.updated_by', 'UpdatedBy', 'COLUMN'
END
GO

IF EXISTS (SELECT * FROM sys.schemas WHERE name = 'dbo.conn')
BEGIN
    DROP SCHEMA [dbo.conn]
END");
        }

        public override void Down()
        {
        }
    }
}
