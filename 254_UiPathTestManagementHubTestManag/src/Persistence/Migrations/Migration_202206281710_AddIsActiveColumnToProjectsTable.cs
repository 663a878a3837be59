/*
 * Adds a non-nullable IsActive flag to tmcore.Projects, and Down removes it.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202206281710), Tags("V1"), ExcludeFromCodeCoverage]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    public class Migration_202206281710_AddIsActiveColumnToProjectsTable : Migration
    {
        #region Migration Methods
        public override void Up()
        {
            // The default of true lets NOT NULL apply to existing rows and marks every existing
            // project as active.
            Create.Column("IsActive").OnTable("Projects").InSchema("tmcore").AsBoolean().NotNullable().WithDefaultValue(true);
        }

        public override void Down()
        {
            Delete.Column("IsActive").FromTable("Projects").InSchema("tmcore");
        }
        #endregion
    }
}
