/*
 * FluentMigrator migration that changes seven columns of the
 * tmprojectmigration.ProjectMigrationJobs table to accept NULL. The number in the Migration
 * attribute fixes where it runs among the migrations, and the tags limit which runs include it.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202302151002, TransactionBehavior.Default)]
[ExcludeFromCodeCoverage]
public class Migration_202302151002_SetNullableColumnsInProjectMigrationJobsTable : Migration
{
    public override void Up()
    {
        // Alter Column restates the whole column definition, so each call repeats the column's
        // type and length together with Nullable.
        Alter
            .Column("ObjectCountDetails").OnTable("ProjectMigrationJobs").InSchema("tmprojectmigration").AsString(2048).Nullable();
        Alter
            .Column("ProjectDetails").OnTable("ProjectMigrationJobs").InSchema("tmprojectmigration").AsString(2048).Nullable();
        Alter
            .Column("SchemaVersion").OnTable("ProjectMigrationJobs").InSchema("tmprojectmigration").AsString(128).Nullable();
        Alter
            .Column("TMPackageId").OnTable("ProjectMigrationJobs").InSchema("tmprojectmigration").AsGuid().Nullable();
        Alter
            .Column("PackageName").OnTable("ProjectMigrationJobs").InSchema("tmprojectmigration").AsString(256).Nullable();
        Alter
            .Column("PackageSize").OnTable("ProjectMigrationJobs").InSchema("tmprojectmigration").AsInt64().Nullable();
        Alter
            .Column("ChunkSize").OnTable("ProjectMigrationJobs").InSchema("tmprojectmigration").AsInt32().Nullable();
    }

    public override void Down()
    {
    }
}
