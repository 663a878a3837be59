/*
 * Adds a non-null TMRelativeUrl string column of length 1024 to the ProjectMigrationJobs table,
 * and removes it on rollback.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202208261017)]
    [ExcludeFromCodeCoverage]
    public class Migration_202208261017_AddTMRelativeUrlColumn : Migration
    {
        public override void Up()
        {
            // The empty-string default fills this column for rows that already exist, so a
            // non-null column can be added to a populated table.
            Create
                .Column("TMRelativeUrl")
                .OnTable(nameof(TestManagementHubProjectMigrationContext.ProjectMigrationJobs))
                .InSchema("tmprojectmigration")
                .AsString(1024).NotNullable().WithDefaultValue(string.Empty);
        }

        public override void Down()
        {
            // Dropping the column discards every stored TMRelativeUrl value.
            Delete
                .Column("TMRelativeUrl")
                .FromTable(nameof(TestManagementHubProjectMigrationContext.ProjectMigrationJobs))
                .InSchema("tmprojectmigration");
        }
    }
}
