/*
 * Adds the soft-delete columns produced by the shared MigrationHelper to the TestExecutions table.
 * As an AutoReversingMigration it has no Down; FluentMigrator derives the rollback from the
 * expressions recorded in Up.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using MigrationHelper = UiPath.TestManagementHub.Common.Database.MigrationHelper;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202305250605)]
    [ExcludeFromCodeCoverage]
    public class Migration_202305250605_MakeTestExecutionsSoftDeletable : AutoReversingMigration
    {
        public override void Up()
        {
            MigrationHelper.CreateSoftDeleteColumns(this, "TestExecutions", MigrationConfig.SCHEMA);
        }
    }
}
