/*
 * FluentMigrator migration that adds a composite index on TenantId and then Type to
 * tmprojectmigration.ProjectMigrationJobs, and drops it again in Down.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202302241000, TransactionBehavior.Default)]
[ExcludeFromCodeCoverage]
public class Migration_202302241000_AddNonClusteredIndexToProjectMigrationJobsTable : Migration
{
    public override void Up()
    {
        // Column order matters: the index serves lookups by TenantId alone or by TenantId with
        // Type, not by Type alone.
        Create
            .Index("IX_NonClusteredProjectMigrationJobs").OnTable("ProjectMigrationJobs").InSchema("tmprojectmigration").OnColumn("TenantId").Ascending().OnColumn("Type").Ascending();
    }

    public override void Down()
    {
        Delete.Index("IX_NonClusteredProjectMigrationJobs")
            .OnTable("ProjectMigrationJobs").InSchema("tmprojectmigration");
    }
}
