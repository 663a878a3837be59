/*
 * Runs one embedded SQL script when this migration is applied, and refuses rollback by throwing
 * from Down.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202004091247)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202004091247_TestCaseLogs_InitialViews : Migration
    {
        public override void Up()
        {

            // The resource path starts with this class's namespace, so the script must be embedded
            // under that namespace's Scripts folder or the lookup fails.
            Execute.EmbeddedScript(typeof(Migration_202004091247_TestCaseLogs_InitialViews).Namespace + ".Scripts.TestCaseLogsViewScript202004091247.sql");
        }

        public override void Down() => throw new System.NotSupportedException();
    }
}
