/*
 * Runs one embedded SQL script when this migration is applied, and refuses rollback by throwing
 * from Down.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202004091248)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202004091248_TestExecution_InitialViews : Migration
    {
        public override void Up()
        {
            // The resource name comes from this class's namespace plus a fixed file name, so
            // renaming either breaks the match with the embedded script.
            Execute.EmbeddedScript(typeof(Migration_202004091248_TestExecution_InitialViews).Namespace + ".Scripts.TestExecutionsViewScript202004091248.sql");
        }

        public override void Down() => throw new System.NotSupportedException();
    }
}
