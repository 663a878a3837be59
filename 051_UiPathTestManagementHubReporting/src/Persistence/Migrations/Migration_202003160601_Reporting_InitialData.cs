using FluentMigrator;
using System;

namespace UiPath.TestManagementHub.Reporting.Persistence.Migrations
{
    [Tags("V1")]
    //Note that this is the version at a particular point of time. If you need the latest version/changes add a future migration and DON'T modify the method below
    [Tags("Development", "Staging", "Production")]
    [Migration(202003160601, TransactionBehavior.Default)] //this number represents 20-03-16 06:01
    public class Migration_202003160601_Reporting_InitialData : Migration
    {
        private const string RepSchema = "dbo.rep";

        public override void Up()
        {
            // Copies every project id into ProjectSummaries, one row per project; it relies on
            // [dbo.proj].Projects existing when this runs and on ProjectSummaries having the id
            // column alone.
            Execute.Sql($@"
                INSERT INTO [{RepSchema}].ProjectSummaries
                SELECT p.id FROM [dbo.proj].Projects p");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
