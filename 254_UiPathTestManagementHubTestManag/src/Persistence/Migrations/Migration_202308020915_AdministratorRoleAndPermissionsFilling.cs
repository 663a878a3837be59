/*
 * Adds a static, tenant-less Administrator platform role with a fixed id and grants it four
 * role-management permissions. Up must insert the role before the permissions, because the
 * permission insert selects the role's Id by name. Down reverses this by deleting the role's
 * permissions and then its assignments before the role row itself, so no rows referencing the id
 * remain when the role is removed.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using System.Globalization;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Migration(202308020915)]
[Tags(MigrationTags.V1, "Development", "Staging", "Production")]
public class Migration_202308020915_AdministratorRoleAndPermissionsFilling : Migration
{
    /// <summary>
    /// A fixed id lets Down and both delete scripts find this role without looking it up by name.
    /// </summary>
    private const string AdministratorRoleId = "7D23CD90-83AE-4714-BB44-DE556A570363";

    private static readonly List<string> _administratorPermissions = new()
    {
        "Role.Create_Edit",
        "Role.Read",
        "Role.Delete",
        "Role.Assign",
    };

    public override void Up()
    {
        FillRole();
        FillRolePermissions();
    }

    public override void Down()
    {
        DeleteRolePermissions();

        DeleteResourceUserRoles();

        Delete.FromTable("Roles")
              .InSchema("rbac")
              .Row(new
              {
                  Id = AdministratorRoleId
              });
    }

    private void FillRole()
    {
        Insert.IntoTable("Roles")
              .InSchema("rbac")
              .Row(new
              {
                  Id = AdministratorRoleId,
                  Name = "Administrator",
                  Description = "Permitted to perform administrative tasks like role assignments or similar.",
                  Created = DateTime.UtcNow,
                  Updated = DateTime.UtcNow,
                  IsStatic = true,
                  ResourceType = RoleResourceType.Platform.ToString()
              });
    }

    private void FillRolePermissions()
    {
        // The filter on IsStatic = 1 and TenantId IS NULL limits the insert to the platform role
        // added by FillRole, so a tenant role that is also named Administrator is not touched.
        var insertScript = @"INSERT INTO rbac.RolePermissions 
                                ([Permission], [RoleId],
                                 [Created], [Updated])
                                SELECT '{0}', [Id], GetUTCDATE(), GetUTCDATE()
                                    FROM rbac.Roles WHERE [Name] = '{1}' AND
                                    IsStatic = 1 AND TenantId IS NULL";

        foreach (var permission in _administratorPermissions)
        {
            // One statement runs per permission, so the four names insert four rows for the role.
            Execute.Sql(string.Format(CultureInfo.InvariantCulture, insertScript, permission, "Administrator"));
        }
    }

    private void DeleteRolePermissions()
    {
        var deleteScript = @"DELETE FROM rbac.RolePermissions 
                                  WHERE [RoleId] = '{0}'";

        Execute.Sql(string.Format(CultureInfo.InvariantCulture, deleteScript, AdministratorRoleId));
    }

    private void DeleteResourceUserRoles()
    {
        var deleteScript = @"DELETE FROM rbac.ResourceUserRoles 
                                  WHERE [RoleId] = '{0}'";

        Execute.Sql(string.Format(CultureInfo.InvariantCulture, deleteScript, AdministratorRoleId));
    }
}
