/*
 * Runs one embedded SQL script when this migration is applied, and refuses rollback by throwing
 * from Down.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202004091028)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202004091028_Projects_InitialViews : Migration
    {
        public override void Up()
        {
            // The resource name is built from this class's namespace, so moving the class to
            // another namespace changes the name that is looked up.
            Execute.EmbeddedScript(typeof(Migration_202004091028_Projects_InitialViews).Namespace + ".Scripts.ProjectsViewScript202004091028.sql");
        }

        public override void Down() => throw new System.NotSupportedException();
    }
}
