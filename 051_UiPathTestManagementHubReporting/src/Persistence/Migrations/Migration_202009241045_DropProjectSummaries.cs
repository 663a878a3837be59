using FluentMigrator;

namespace UiPath.TestManagementHub.Reporting.Persistence.Migrations
{
    [Tags("V1")]
    //Note that this is the version at a particular point of time. If you need the latest version/changes add a future migration and DON'T modify the method below
    [Tags("Development", "Staging", "Production")]
    [Migration(202009241045, TransactionBehavior.Default)] //this number represents 20-09-24 10:45
    public class Migration_202009241045_DropProjectSummaries : Migration
    {
        public override void Up()
        {
            // This drops the table from schema tmrep, not dbo.rep where the initial migration made
            // it.
            Delete.Table("ProjectSummaries").InSchema("tmrep");
        }

        public override void Down()
        {
            // Down recreates only the Id column, so the rows removed by Up are not restored.
            Create.Table("ProjectSummaries")
                  .InSchema("tmrep")
                  .WithColumn("Id").AsGuid().PrimaryKey().NotNullable(); //equal to the projectId
        }
    }
}
