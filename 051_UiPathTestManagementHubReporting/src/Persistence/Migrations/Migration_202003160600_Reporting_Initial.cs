using FluentMigrator;
using System;
namespace UiPath.TestManagementHub.Reporting.Persistence.Migrations
{
    [Tags("V1")]
    //Note that this is the version at a particular point of time. If you need the latest version/changes add a future migration and DON'T modify the method below
    [Tags("Development", "Staging", "Production")]
    [Migration(202003160600, TransactionBehavior.Default)] //this number represents 20-03-16 06:00
    public class Migration_202003160600_Reporting_Initial : Migration
    {
        /// <summary>
        /// The schema name holds a dot, so SQL written by hand must bracket it whole, as [dbo.rep],
        /// or it would be read as schema dbo and table rep.
        /// </summary>
        private const string RepSchema = "dbo.rep";//the subschema used in proj service wasn't initialized with proper name so we'll not use it

        public override void Up()
        {
            Create.Schema(RepSchema);

            // The four counters are required with no default, so every insert must supply all of
            // them; only execution_finished may be null.
            Create.Table("ExecutionResults")
                  .InSchema(RepSchema)
                  .WithColumn("id").AsGuid().PrimaryKey().NotNullable() //equal to projectId, but PK here
                  .WithColumn("project_id").AsGuid().NotNullable()
                  .WithColumn("passed").AsInt32().NotNullable()
                  .WithColumn("failed").AsInt32().NotNullable()
                  .WithColumn("no_result").AsInt32().NotNullable()
                  .WithColumn("not_executed").AsInt32().NotNullable()
                  .WithColumn("execution_finished").AsDateTime();
            
            Create.Table("ProjectSummaries")
                  .InSchema(RepSchema)
                  .WithColumn("id").AsGuid().PrimaryKey().NotNullable(); //equal to the projectId
            
            //   the rest can be added later
            //   make sure to not change the methods above, if any change is needed, create another migration

        }

        public override void Down()
        {
            // Down throws, so this migration cannot be rolled back; reverting needs a new forward
            // migration.
            throw new NotImplementedException();
        }
    }
}
