/*
 * Runs one embedded SQL script when this migration is applied, and refuses rollback by throwing
 * from Down.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202004091301)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202004091301_TestCases_InitialViews : Migration
    {
        public override void Up()
        {
            // The script is located through this class's namespace, so it must stay embedded under
            // that namespace's Scripts folder.
            Execute.EmbeddedScript(typeof(Migration_202004091301_TestCases_InitialViews).Namespace + ".Scripts.TestCasesViewScript202004091301.sql");
        }

        public override void Down() => throw new System.NotSupportedException();
    }
}
