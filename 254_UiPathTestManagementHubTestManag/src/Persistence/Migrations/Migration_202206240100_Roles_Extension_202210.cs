/*
 * Seeds four roles into rbac.Roles: Manual Tester, Test Designer, Test Executor and Read Only,
 * each with a description and UTC timestamps. Down removes the same four by name.
 */
using FluentMigrator;
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202206240100), Tags("V1"), ExcludeFromCodeCoverage]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    public class Migration_202206240100_Roles_Extension_202210 : Migration
    {
        #region Migration Methods

        public override void Up()
        {
            // DateTime.UtcNow is read separately for each property, so the timestamps reflect
            // migration time and can differ slightly between fields and rows. No Id is given,
            // which leaves it to the table's default.
            Insert.IntoTable("Roles").InSchema("rbac")
                .Row(new
                {
                    Name = "Manual Tester",
                    Description = "Can execute or debug test sets manually",
                    CreatedAt = DateTime.UtcNow,
                    ModifiedAt = DateTime.UtcNow
                })
                .Row(new
                {
                    Name = "Test Designer",
                    Description = "Can create, read, update and delete objects",
                    CreatedAt = DateTime.UtcNow,
                    ModifiedAt = DateTime.UtcNow
                })
                .Row(new
                {
                    Name = "Test Executor",
                    Description = "Schedule and execute test sets automatically",
                    CreatedAt = DateTime.UtcNow,
                    ModifiedAt = DateTime.UtcNow
                })
                .Row(new
                {
                    Name = "Read Only",
                    Description = "Read only access on all objects",
                    CreatedAt = DateTime.UtcNow,
                    ModifiedAt = DateTime.UtcNow
                });
        }

        public override void Down()
        {
            // Rows are matched on Name alone, so every role row carrying one of these names is
            // deleted.
            Delete.FromTable("Roles").InSchema("rbac")
                .Row(new { Name = "Manual Tester" })
                .Row(new { Name = "Test Designer" })
                .Row(new { Name = "Test Executor" })
                .Row(new { Name = "Read Only" });
        }

        #endregion
    }
}
