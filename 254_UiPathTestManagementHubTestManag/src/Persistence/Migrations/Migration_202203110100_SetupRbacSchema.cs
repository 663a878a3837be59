/*
 * Registers the RBAC schema setup inherited unchanged from MigrationRbacSetupRbacSchema under this
 * service's migration number and tags.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Platform.Rbac.Persistence.Migrations;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [FluentMigrator.Tags("V1")]
    [FluentMigrator.Tags("Development", "Staging", "Production")]
    [FluentMigrator.Migration(202203110100)]
    [ExcludeFromCodeCoverage]
    public class Migration_202203110100_SetupRbacSchema : MigrationRbacSetupRbacSchema
    {
    }
}
