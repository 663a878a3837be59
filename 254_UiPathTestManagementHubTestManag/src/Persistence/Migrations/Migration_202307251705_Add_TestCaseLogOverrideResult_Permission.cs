/*
 * Grants the TestCaseLog.OverrideResult permission to the roles named Project Owner and Test
 * Manager by inserting one RolePermissions row per matching role row, and Down deletes every row
 * carrying that permission.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using System.Globalization;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Migration(202307251705)]
[Tags(MigrationTags.V1, "Development", "Staging", "Production")]
public class Migration_202307251705_Add_TestCaseLogOverrideResult_Permission : Migration
{
    /// <summary>
    /// Names are matched against rbac.Roles.Name, so every role with that name, in any tenant, gets
    /// the permission; a name with no matching rows inserts nothing.
    /// </summary>
    private static readonly List<string> Roles = new()
    {
        "Project Owner",
        "Test Manager"
    };

    public override void Up() => FillRolePermissions();

    public override void Down()
    {
        Delete.FromTable("RolePermissions")
              .InSchema("rbac")
              .Row(new
              {
                  Permission = "TestCaseLog.OverrideResult"
              });
    }

    private void FillRolePermissions()
    {
        var insertScript =
            @"INSERT INTO rbac.RolePermissions 
                                ([Permission], [RoleId],
                                    [Created], [Updated])
	                            SELECT '{0}', [Id], GETUTCDATE(), GETUTCDATE()
	                                FROM rbac.Roles WHERE [Name] = '{1}'";

        foreach (var role in Roles)
        {
            Execute.Sql(string.Format(CultureInfo.InvariantCulture, insertScript, "TestCaseLog.OverrideResult", role));
        }
    }
}
