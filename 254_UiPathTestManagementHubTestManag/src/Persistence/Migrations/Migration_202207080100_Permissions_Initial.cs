/*
 * Registers the inherited RBAC permissions migration under this version and the shared environment
 * tags.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.Platform.Rbac.Persistence.Migrations;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// The body is empty; Up and Down come from the base class.
    /// </summary>
    [Migration(202207080100), Tags("V1"), ExcludeFromCodeCoverage]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    public class Migration_202207080100_Permissions_Initial : MigrationRbacPermissionsInitial
    {
    }
}
