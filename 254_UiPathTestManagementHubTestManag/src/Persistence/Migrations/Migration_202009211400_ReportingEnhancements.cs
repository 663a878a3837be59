/*
 * Runs two embedded SQL scripts. Their resource names are built from this class's namespace, then
 * .Scripts, then the file name. Down does nothing, so a rollback leaves in place whatever the
 * scripts changed.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    [Migration(202009211400)]
    public class Migration_202009211400_ReportingEnhancements : Migration
    {
        public override void Up()
        {
            // The resource name must match where the script is embedded, or the migration fails
            // when it runs.
            Execute.EmbeddedScript($"{typeof(Migration_202009211400_ReportingEnhancements).Namespace}.Scripts.202009211400_TestExecutionsViewScript.sql");
            Execute.EmbeddedScript($"{typeof(Migration_202009211400_ReportingEnhancements).Namespace}.Scripts.202009211400_TestCaseViewScript.sql");
        }

        public override void Down()
        {
        }
    }
}
