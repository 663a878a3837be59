/*
 * Data-only Entity Framework migration: Up runs the InsertPermissions.sql script and Down runs the
 * matching DeletePermissions.sql script, both fetched through TSql by resource folder and file
 * name.
 */
using System.Data.Entity.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_Organization_Unit_Permissions_To_Administrator_Roles : DbMigration
    {
        public override void Up()
        {
            Sql(TSql.GetSqlFromResouce(@"AddOrganizationUnitPermissionsToAdministratorRoles", @"InsertPermissions.sql"));
        }

        public override void Down()
        {
            Sql(TSql.GetSqlFromResouce(@"AddOrganizationUnitPermissionsToAdministratorRoles", @"DeletePermissions.sql"));
        }
    }
}
