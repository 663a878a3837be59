/*
 * Moves the profile table from its dotted schema into the tmusr schema using raw T-SQL. Along the
 * way it renames the table to UserData, renames its primary key, and gives the columns PascalCase
 * names. The schema creation and the move are each guarded by existence checks, so running the
 * script on a database that has already moved skips that work. CREATE SCHEMA is wrapped in EXEC
 * because it must be the only statement in its batch. The DROP SCHEMA sits after GO because the
 * old schema has to be empty first, and the transfer empties it.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    /// <summary>
    /// Migration to change schema and names for UserManagement DB Objects
    /// </summary>
    [Migration(202006172000)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202006172000_UserManagementObjectNames : Migration
    {
        /// <inheritdoc />
        public override void Up() => Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.schemas WHERE name = 'tmusr')
BEGIN
    EXEC ('CREATE SCHEMA [tmusr] AUTHORIZATION [dbo]')
END

IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'UserManagement' and schema_id = SCHEMA_ID('dbo.usermgmt'))
BEGIN
	EXEC sp_rename '[dbo.usermgmt].UserManagement.[PK_UserManagement]', 'PK_UserData'
	EXEC sp_rename '[dbo.usermgmt].UserManagement', 'UserData'

	ALTER SCHEMA tmusr TRANSFER [dbo.usermgmt].[UserData]

	EXEC sp_rename 'tmusr.UserData.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmusr.UserData.first_name', 'FirstName', 'COLUMN'
	EXEC sp_rename 'tmusr.UserData.last_name', 'LastName', 'COLUMN'
	EXEC sp_rename 'tmusr.UserData.settings', 'Settings', 'COLUMN'
END
GO

IF EXISTS (SELECT * FROM sys.schemas WHERE name = 'dbo.usermgmt')
BEGIN
    DROP SCHEMA [dbo.usermgmt]
END");

        /// <inheritdoc />
        public override void Down()
        {
            // This migration has no reverse; rolling back throws.
            throw new System.NotSupportedException();
        }
    }
}
