/*
 * Moves the SearchIndex table out of a schema literally named dbo.srch into the tmsrch schema,
 * creating that schema if needed. It renames the table's primary key and turns its snake_case
 * column names into PascalCase, then drops the old schema. Each step first checks that its objects
 * exist, so running it after the move changes nothing. Down is empty, so a rollback leaves the
 * move in place.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(nameof(MigrationVersions.V1))]
[Tags("Development", "Staging", "Production")]
[Migration(202006172100)]
public class Migration_202006172100_SearchObjectNames : Migration
{
    public override void Up()
    {
        Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.schemas WHERE name = 'tmsrch')
BEGIN
    EXEC ('CREATE SCHEMA [tmsrch] AUTHORIZATION [dbo]')
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'SearchIndex' and schema_id = SCHEMA_ID('dbo.srch'))
BEGIN
	EXEC sp_rename '[dbo.srch].SearchIndex.[PK_SearchIndex]', 'PK_SearchIndex'
	EXEC sp_rename '[dbo.srch].SearchIndex', 'SearchIndex'

	ALTER SCHEMA tmsrch TRANSFER [dbo.srch].[SearchIndex]

	EXEC sp_rename 'tmsrch.SearchIndex.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmsrch.SearchIndex.strategy', 'Strategy', 'COLUMN'
	EXEC sp_rename 'tmsrch.SearchIndex.started_at', 'StartedAt', 'COLUMN'
	EXEC sp_rename 'tmsrch.SearchIndex.finished_at', 'FinishedAt', 'COLUMN'
	EXEC sp_rename 'tmsrch.SearchIndex.done_by', 'DoneBy', 'COLUMN'
	EXEC sp_rename 'tmsrch.SearchIndex.correlation_id', 'CorrelationId', 'COLUMN'
END
GO

IF EXISTS (SELECT * FROM sys.schemas WHERE name = 'dbo.srch')
BEGIN
    DROP SCHEMA [dbo.srch]
END");
    }

    public override void Down()
    {
    }
}
