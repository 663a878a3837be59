/*
 * Indexes tmcore.TestCaseLogs on TenantId alone so rows for one tenant can be found with a seek;
 * Down drops that index by name.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production"), Migration(202210061500, TransactionBehavior.None)]
    [ExcludeFromCodeCoverage] // https://stackoverflow.com/questions/59411626/sonarqube-ignore-certain-classes-or-methods-from-project-coverage
    public class Migration_202210061500_Add_Index_DefectId_To_TestCaseLogs : Migration
    {
        private const string INDEX_NAME = "IX_TestCaseLogs_TenantId";

        public override void Up()
        {
            // With no sort direction given, FluentMigrator uses its default ordering for the
            // single key column.
            Create.Index(INDEX_NAME)
                .OnTable("TestCaseLogs")
                .InSchema("tmcore")
                .OnColumn("TenantId");
        }

        public override void Down()
        {
            Delete.Index(INDEX_NAME)
                .OnTable("TestCaseLogs")
                .InSchema("tmcore");
        }
    }
}
