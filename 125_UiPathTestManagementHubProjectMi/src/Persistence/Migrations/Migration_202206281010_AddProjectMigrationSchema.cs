/*
 * Creates the tmprojectmigration database schema, which the later migrations use to hold their
 * tables, and drops it again on rollback.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.ProjectMigration.Abstractions;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations;

[Tags(TestManagementHubConsts.MigrationTags.V1)]
[Tags(TestManagementHubConsts.MigrationTags.Development, TestManagementHubConsts.MigrationTags.Staging, TestManagementHubConsts.MigrationTags.Production)]
[Migration(202206281010)]
[ExcludeFromCodeCoverage]
public class Migration_202206281010_AddProjectMigrationSchema : Migration
{
    public override void Up()
    {
        Create.Schema("tmprojectmigration");
    }

    public override void Down()
    {
        // Rolling back needs the later migrations to be undone first, because a schema that still
        // holds tables cannot be dropped.
        Delete.Schema("tmprojectmigration");
    }
}
