/*
 * Moves the UserAuth table from its dotted schema into tmusr with raw T-SQL and renames every
 * column to PascalCase. It does not create tmusr; it relies on the profile rename migration, whose
 * lower number makes it run first. The existence check skips the move when the table is no longer
 * in the old schema. The old schema is dropped in a later batch, once the transfer has left it
 * empty.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    /// <summary>
    /// Migration to change schema and names for UserAuth DB Objects
    /// </summary>
    [Migration(202006172030)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202006172030_UserAuthObjectNames : Migration
    {
        /// <inheritdoc />
        public override void Up() => Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.objects WHERE name = 'UserAuth' and schema_id = SCHEMA_ID('dbo.userauth'))
BEGIN
	EXEC sp_rename '[dbo.userauth].UserAuth.[PK_UserAuth]', 'PK_UserAuth'
	EXEC sp_rename '[dbo.userauth].UserAuth', 'UserAuth'

	ALTER SCHEMA tmusr TRANSFER [dbo.userauth].[UserAuth]

	EXEC sp_rename 'tmusr.UserAuth.id', 'Id', 'COLUMN'
	EXEC sp_rename 'tmusr.UserAuth.user_name', 'UserName', 'COLUMN'
	EXEC sp_rename 'tmusr.UserAuth.password', 'Password', 'COLUMN'
	EXEC sp_rename 'tmusr.UserAuth.source', 'Source', 'COLUMN'
	EXEC sp_rename 'tmusr.UserAuth.is_active', 'IsActive', 'COLUMN'
	EXEC sp_rename 'tmusr.UserAuth.identity_provider_id', 'IdentityProviderId', 'COLUMN'
	EXEC sp_rename 'tmusr.UserAuth.is_admin', 'IsAdmin', 'COLUMN'
	EXEC sp_rename 'tmusr.UserAuth.tenant', 'Tenant', 'COLUMN'
END
GO

IF EXISTS (SELECT * FROM sys.schemas WHERE name = 'dbo.userauth')
BEGIN
    DROP SCHEMA [dbo.userauth]
END");

        /// <inheritdoc />
        public override void Down()
        {
            // Reverting this migration throws instead of restoring the old names.
            throw new System.NotSupportedException();
        }
    }
}
