/*
 * Creates tmcore.TenantMoveSteps, where each row records a named step with optional Arguments text
 * of unlimited length and creation audit fields, and links it to its parent TenantMoves row
 * through a foreign key on TenantMoveId. Down removes the foreign key, then the fast-Guid setup,
 * then the table, the reverse of Up.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202105181218)]
    public class Migration_202105181218_AddTenantMoveSteps : Migration
    {
        public override void Up()
        {
            Create
                .Table("TenantMoveSteps")
                .InSchema("tmcore")
                .WithColumn("Id").AsGuid().PrimaryKey()
                .WithColumn("TenantMoveId").AsGuid().NotNullable()
                .WithColumn("Name").AsString().NotNullable()
                .WithColumn("Arguments").AsString(Int32.MaxValue).Nullable()
                .WithColumn("Created").AsDateTime().NotNullable()
                .WithColumn("CreatedBy").AsGuid().Nullable();

            MigrationHelper.AddFastGuidForColumn(this, "tmcore", "TenantMoveSteps", "Id");

            // With this key, inserting a step whose TenantMoveId has no TenantMoves row is
            // rejected by the database.
            Create.ForeignKey()
                .FromTable("TenantMoveSteps").InSchema("tmcore").ForeignColumn("TenantMoveId")
                .ToTable("TenantMoves").InSchema("tmcore").PrimaryColumn("Id");
        }

        public override void Down()
        {
            // Removed before the table is dropped, so Down runs in the reverse order of Up.
            Delete.ForeignKey()
                .FromTable("TenantMoveSteps").InSchema("tmcore").ForeignColumn("TenantMoveId")
                .ToTable("TenantMoves").PrimaryColumn("Id");
            MigrationHelper.RemoveFastGuidForColumn(this, "tmcore", "TenantMoveSteps", "Id");
            Delete
                .Table("TenantMoveSteps")
                .InSchema("tmcore");
        }
    }
}
