/*
 * Seeds two rows into rbac.Roles, Project Owner and Test Manager, each with a description and
 * fixed Created and Updated values, and deletes them by name on Down.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Platform.Rbac.Persistence.Migrations;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [FluentMigrator.Tags("V1")]
    [FluentMigrator.Tags("Development", "Staging", "Production")]
    [FluentMigrator.Migration(202203140100)]
    [ExcludeFromCodeCoverage]
    public class Migration_202203140100_Roles_InitialData : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The if-not-exists guard skips the insert when a role with that name is already
            // present, so a rerun or a role added earlier does not produce a duplicate.
            var sqlTemplate = @"if not exists (select * from [rbac].[Roles] where Name=N'{0}')
						begin
							INSERT INTO [rbac].[Roles]
									([Name], [Description], [Created], [Updated])
							VALUES  (N'{0}', N'{1}', '2022-03-14T01:00:00', '2022-03-14T01:00:00')
						end";

            // string.Format puts the role name into {0} and the description into {1}; both are
            // fixed literals here.
            Execute.Sql(string.Format(sqlTemplate, "Project Owner", "Owner role"));
            Execute.Sql(string.Format(sqlTemplate, "Test Manager", "Test Manager role"));
        }

        public override void Down()
        {
            Execute.Sql("DELETE FROM [rbac].[Roles] WHERE Name = 'Project Owner';");
            Execute.Sql("DELETE FROM [rbac].[Roles] WHERE Name = 'Test Manager';");
        }
    }
}
