/*
 * Runs the shared initial RBAC roles migration from MigrationRbacRolesInitial unchanged, under
 * this service's migration number and tags.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Platform.Rbac.Persistence.Migrations;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [FluentMigrator.Tags("V1")]
    [FluentMigrator.Tags("Development", "Staging", "Production")]
    [FluentMigrator.Migration(202203120100)]
    [ExcludeFromCodeCoverage]
    public class Migration_202203120100_Roles : MigrationRbacRolesInitial
    {
    }
}
