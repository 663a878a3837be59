/*
 * Creates tenantmigrate.TenantMigrations, the table that TenantMigrationEntity maps to. It has a
 * Guid primary key, a required correlation id string, the tenant Guid, Role and Status as Int32
 * columns holding the enum values the DbContext converts to int, and nullable start and end times.
 * Up then applies a shared helper to the Id column and adds two indexes. Down undoes these steps
 * in reverse.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TenantMigration.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202307052005, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202307052005_AddTenantMigrationTable : Migration
    {
        /// <summary>
        /// Composite index with TenantId first and Status second, serving lookups of one tenant's
        /// migrations that are narrowed by status.
        /// </summary>
        private const string _indexName = "IX_TenantMigrations_TenantId";
        /// <summary>
        /// Index for finding a migration record by its correlation id.
        /// </summary>
        private const string _indexName2 = "IX_TenantMigrations_MigrationCorrelationId";

        public override void Up()
        {
            Create.Table("TenantMigrations")
                .InSchema("tenantmigrate")
                .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
                .WithColumn("MigrationCorrelationId").AsString().NotNullable()
                .WithColumn("TenantId").AsGuid().NotNullable()
                .WithColumn("Role").AsInt32().NotNullable()
                .WithColumn("Status").AsInt32().NotNullable()
                .WithColumn("StartTime").AsDateTime2().Nullable()
                .WithColumn("EndTime").AsDateTime2().Nullable()
                .WithColumn("Created").AsDateTime2().NotNullable().WithDefaultValue(DateTime.UtcNow);
            MigrationHelper.AddFastGuidForColumn(this, "tenantmigrate", "TenantMigrations", "Id");
            Create.Index(_indexName).OnTable("TenantMigrations").InSchema("tenantmigrate")
                .OnColumn("TenantId").Ascending()
                    .OnColumn("Status").Ascending();
            Create.Index(_indexName2).OnTable("TenantMigrations").InSchema("tenantmigrate")
                .OnColumn("MigrationCorrelationId").Ascending();
        }

        public override void Down()
        {
            // Reverses Up: both indexes and the helper's change to Id are removed before the table
            // they depend on is dropped.
            Delete.Index(_indexName2).OnTable("TenantMigrations").InSchema("tenantmigrate");
            Delete.Index(_indexName).OnTable("TenantMigrations").InSchema("tenantmigrate");
            MigrationHelper.RemoveFastGuidForColumn(this, "tenantmigrate", "TenantMigrations", "Id");
            Delete.Table("TenantMigrations").InSchema("tenantmigrate");
        }
    }
}
