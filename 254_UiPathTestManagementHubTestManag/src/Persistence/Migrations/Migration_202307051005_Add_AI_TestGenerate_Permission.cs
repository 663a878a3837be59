/*
 * Grants AI.TestGenerate to the roles named Project Owner and Test Manager, running one INSERT ...
 * SELECT per name. Down deletes every RolePermissions row holding that permission.
 */
using FluentMigrator;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202307051005)]
    [ExcludeFromCodeCoverage]
    public class Migration_202307051005_Add_AI_TestGenerate_Permission : FluentMigrator.Migration
    {
        private static readonly List<string> Roles = new() { "Project Owner", "Test Manager" };
        public override void Up() => FillRolePermissions();

        public override void Down()
        {
            Delete.FromTable("RolePermissions").InSchema("rbac").Row(new { Permission = "AI.TestGenerate" });
        }

        private void FillRolePermissions()
        {
            // Each statement inserts one row per rbac.Roles entry whose Name matches, so a missing
            // name adds nothing and a repeated name adds several rows. Only Permission, RoleId and
            // the two timestamps are set.
            var sql = @"INSERT INTO rbac.RolePermissions 
                                ([Permission], [RoleId],
                                    [Created], [Updated])
	                            SELECT '{0}', [Id], GETUTCDATE(), GETUTCDATE()
	                                FROM rbac.Roles WHERE [Name] = '{1}'";

            foreach (string role in Roles)
            {
                Execute.Sql(string.Format(CultureInfo.InvariantCulture, sql, "AI.TestGenerate", role));
            }
        }
    }
}
