using FluentMigrator;
using System;

namespace UiPath.TestManagementHub.Reporting.Persistence.Migrations
{
    [Tags("V1")]
    //Note that this is the version at a particular point of time. If you need the latest version/changes add a future migration and DON'T modify the method below
    [Tags("Development", "Staging", "Production")]
    [Migration(202004091305, TransactionBehavior.Default)] //this number represents 20-04-09 13:05
    public class Migration_202004091305_Reporting_InitialViews : Migration
    {
        public override void Up()
        {
            // The script path is built from this class's namespace, so moving the class to another
            // namespace or renaming the embedded .sql file breaks the lookup.
            Execute.EmbeddedScript($"{typeof(Migration_202004091305_Reporting_InitialViews).Namespace}.Scripts.ExecutionResultsViewScript202004091305.sql");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
