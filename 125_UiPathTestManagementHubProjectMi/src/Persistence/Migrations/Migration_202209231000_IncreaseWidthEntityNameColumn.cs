/*
 * Widens ObjectMigrationLog.EntityName from 256 to 5000 characters and keeps it nullable. The
 * unique index that includes EntityName is dropped first, the column is then altered, and the
 * index is recreated under the same name on the same columns minus EntityName.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202209231000)]
    [ExcludeFromCodeCoverage]
    public class Migration_202209231000_IncreaseWidthEntityNameColumn : Migration
    {
        public override void Up()
        {
            // Dropped before the Alter below, so the column is changed while no index depends on
            // it.
            Delete.Index("IX_Unique_" + nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog))
                .OnTable(nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog))
                .InSchema("tmprojectmigration");

            Alter
                .Table(nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog))
                .InSchema("tmprojectmigration")
                .AlterColumn(nameof(ObjectMigrationLog.EntityName))
                .AsString(5000).Nullable();

            // Same name and column order as the index from migration 202206281016, without
            // EntityName, so uniqueness no longer depends on entity names up to 5000 characters
            // long.
            Create.Index("IX_Unique_" + nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog))
                .OnTable(nameof(TestManagementHubProjectMigrationContext.ObjectMigrationLog))
                .InSchema("tmprojectmigration")
                .OnColumn(nameof(ObjectMigrationLog.Id)).Ascending()
                .OnColumn(nameof(ObjectMigrationLog.OldObjectIdentifier)).Ascending()
                .OnColumn(nameof(ObjectMigrationLog.EntityType)).Ascending()
                .OnColumn(nameof(ObjectMigrationLog.ProjectId)).Ascending()
                .OnColumn(nameof(ObjectMigrationLog.ProjectMigrationJobId)).Ascending()
                .WithOptions().Unique();
        }

        public override void Down()
        { }
    }
}
