/*
 * FluentMigrator migration that adds a four-column index to tmprojectmigration.ObjectMigrationLog;
 * Down drops it by the same name.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202305181100, TransactionBehavior.Default)]
[ExcludeFromCodeCoverage]
public class Migration_202305181100_AddNonClusteredIndexToObjectMigrationLogTable : Migration
{
    public override void Up()
    {
        // Keys are ordered EntityType, OldObjectIdentifier, ProjectMigrationJobId, ProjectId, so a
        // query uses this index only when it fixes the leading columns in that order.
        Create
            .Index("IX_NonClustered_ObjectMigrationLog")
                .OnTable("ObjectMigrationLog").InSchema("tmprojectmigration")
            .OnColumn("EntityType").Ascending()
            .OnColumn("OldObjectIdentifier").Ascending()
            .OnColumn("ProjectMigrationJobId").Ascending()
            .OnColumn("ProjectId").Ascending();
    }

    public override void Down()
    {
        Delete.Index("IX_NonClustered_ObjectMigrationLog")
            .OnTable("ObjectMigrationLog").InSchema("tmprojectmigration");
    }
}
