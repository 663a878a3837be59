/*
 * Creates the tmcore.TenantMoves table, keyed by a Guid Id, with required TenantId, Role and State
 * integers, nullable StartTime and EndTime, and Created/Updated audit columns, then applies the
 * shared fast-Guid setup to Id; Down undoes both steps in reverse order.
 */
using System;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202105141405)]
    public class Migration_202105141405_AddTenantMoves : Migration
    {
        public override void Up()
        {
            Create
                .Table("TenantMoves")
                .InSchema("tmcore")
                    .WithColumn("Id").AsGuid().PrimaryKey()
                    .WithColumn("TenantId").AsGuid().NotNullable()
                    .WithColumn("Role").AsInt32().NotNullable()
                    .WithColumn("State").AsInt32().NotNullable()
                    .WithColumn("StartTime").AsDateTime().Nullable()
                    .WithColumn("EndTime").AsDateTime().Nullable()
                    .WithColumn("Created").AsDateTime().NotNullable()
                    .WithColumn("CreatedBy").AsGuid().Nullable()
                    .WithColumn("Updated").AsDateTime().NotNullable()
                    .WithColumn("UpdatedBy").AsGuid().Nullable();

            // Runs after Create so that the Id column it targets already exists.
            MigrationHelper.AddFastGuidForColumn(this, "tmcore", "TenantMoves", "Id");
        }

        public override void Down()
        {
            // Undoes the fast-Guid step first, while the table and its Id column still exist, and
            // only then drops the table.
            MigrationHelper.RemoveFastGuidForColumn(this, "tmcore", "TenantMoves", "Id");
            Delete
                .Table("TenantMoves")
                .InSchema("tmcore");
        }
    }
}
