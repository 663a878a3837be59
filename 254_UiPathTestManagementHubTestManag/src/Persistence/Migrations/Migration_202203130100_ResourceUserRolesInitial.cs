/*
 * Applies the shared MigrationRbacResourceUserRolesInitial migration unchanged, giving it this
 * service's migration number and environment tags so it runs in sequence.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Platform.Rbac.Persistence.Migrations;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [FluentMigrator.Tags("V1")]
    [FluentMigrator.Tags("Development", "Staging", "Production")]
    [FluentMigrator.Migration(202203130100)]
    [ExcludeFromCodeCoverage]
    public class Migration_202203130100_ResourceUserRolesInitial : MigrationRbacResourceUserRolesInitial
    {
    }
}
