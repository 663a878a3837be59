/*
 * Grants the Defect.Link permission to five named roles by inserting rows into
 * rbac.RolePermissions, and removes Defect.Link rows on rollback. For each name, the INSERT ...
 * SELECT finds matching rows in rbac.Roles. A name with no matching role inserts nothing, and a
 * name matching several roles inserts one row for each.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [ExcludeFromCodeCoverage]
    [Migration(202209060100)]
    public class Migration_202209060100_Add_Defect_Permissions : Migration
    {
        /// <summary>
        /// Role names that receive the permission; each is placed into the SQL text as a quoted
        /// literal.
        /// </summary>
        private static List<string> ALL_ROLES = new List<string>()
        {
            "Project Owner",
            "Test Manager",
            "Test Designer",
            "Manual Tester",
            "Test Executor",
        };

        public override void Up() =>
            FillRolePermissions();

        public override void Down()
        {
            // Matches on the permission only, so it removes Defect.Link for every role, including
            // grants made outside this migration.
            Delete.FromTable("RolePermissions")
                .InSchema("rbac")
                .Row(new { Permission = "Defect.Link" });
        }

        private void FillRolePermissions()
        {
            // {0} takes the permission and {1} the role name; Created and Updated both get the
            // server's current UTC time.
            string sql = @"INSERT INTO rbac.RolePermissions 
                                ([Permission], [RoleId],
                                 [Created], [Updated])
	                            SELECT '{0}', [Id], GETUTCDATE(), GETUTCDATE()
	                                FROM rbac.Roles WHERE [Name] = '{1}'";
            foreach (string roleName in ALL_ROLES)
            {
                Execute.Sql(string.Format(sql, "Defect.Link", roleName));
            }
        }
    }
}
