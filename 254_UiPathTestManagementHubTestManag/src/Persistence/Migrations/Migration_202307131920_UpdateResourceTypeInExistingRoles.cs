/*
 * Reuses the shared role migration and only overrides the resource type default, which is set from
 * the enum member's name, giving the text Advanced.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.Platform.Rbac.Persistence.Migrations;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202307131920)]
    [ExcludeFromCodeCoverage]
    public class Migration_202307131920_UpdateResourceTypeInExistingRoles : MigrationToUpdateResourceTypeInExistingRoles
    {
        public override string ResourceTypeDefaultValue { get; set; } = RoleResourceType.Advanced.ToString();
    }
}
