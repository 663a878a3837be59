/*
 * Adds a static, tenant-less Project Creator platform role with a fixed id, and grants the
 * Project.Create permission to it and to the Administrator platform role. Up inserts the role
 * first because the permission insert looks roles up by name. Down deletes all Project.Create
 * permission rows, then this role's assignments, then the role row.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using System.Globalization;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Migration(202308081530)]
[Tags(MigrationTags.V1, "Development", "Staging", "Production")]
public class Migration_202308081530_ProjectCreatorRoleAndPermissionsFilling : Migration
{
    /// <summary>
    /// The same value appears as ProjectCreatorRoleId in the migration that assigns this role to
    /// the Everyone group, so the two must stay equal.
    /// </summary>
    private const string ProjectCreatorRoleId = "E23138DE-B067-4826-BF3E-D7B3F5D9CDB2";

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
                  Id = ProjectCreatorRoleId
              });
    }

    private void FillRole()
    {
        Insert.IntoTable("Roles")
              .InSchema("rbac")
              .Row(new
              {
                  Id = ProjectCreatorRoleId,
                  Name = "Project Creator",
                  Description = "Allowed to create new projects.",
                  Created = DateTime.UtcNow,
                  Updated = DateTime.UtcNow,
                  IsStatic = true,
                  ResourceType = RoleResourceType.Platform.ToString()
              });
    }

    private void FillRolePermissions()
    {
        var insertScript = @"INSERT INTO rbac.RolePermissions 
                                ([Permission], [RoleId],
                                 [Created], [Updated])
                                SELECT '{0}', [Id], GetUTCDATE(), GetUTCDATE()
                                    FROM rbac.Roles WHERE [Name] = '{1}' AND
                                    IsStatic = 1 AND TenantId IS NULL";

        // Administrator must already exist as a static, tenant-less role; if no such row exists,
        // its insert simply adds nothing.
        List<string> platformRoles = new List<string>()
        {
            "Project Creator",
            "Administrator"
        };

        platformRoles.ForEach(role => Execute.Sql(string.Format(CultureInfo.InvariantCulture, insertScript, "Project.Create", role)));
    }

    private void DeleteRolePermissions()
    {
        // Matches on the permission only, so Project.Create is removed from every role that holds
        // it, not just the two roles granted it here.
        var deleteScript = @"DELETE FROM rbac.RolePermissions
                                  WHERE Permission = '{0}'";

        Execute.Sql(string.Format(CultureInfo.InvariantCulture, deleteScript, "Project.Create"));
    }

    private void DeleteResourceUserRoles()
    {
        var deleteScript = @"DELETE FROM rbac.ResourceUserRoles
                                  WHERE [RoleId] = '{0}'";

        Execute.Sql(string.Format(CultureInfo.InvariantCulture, deleteScript, ProjectCreatorRoleId));
    }
}
