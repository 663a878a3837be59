/*
 * Adds a required IsAuthorizationEnabled flag to tmcore.Projects; Down drops the column again.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [FluentMigrator.Tags("V1")]
    [FluentMigrator.Tags("Development", "Staging", "Production")]
    [FluentMigrator.Migration(202203140910)]
    [ExcludeFromCodeCoverage]

    public class Migration_202203140910_AddColumnToProjectsTable : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The false default fills the flag on existing projects when the NOT NULL column is
            // added and on later inserts that omit it.
            Create
                .Column("IsAuthorizationEnabled")
                .OnTable("Projects")
                .InSchema("tmcore")
                .AsBoolean()
                .NotNullable()
                .WithDefaultValue(false);
        }

        public override void Down()
        {
            Delete.Column("IsAuthorizationEnabled").FromTable("Projects").InSchema("tmcore");
        }
    }
}
