using FluentMigrator;
using System;

namespace UiPath.TestManagementHub.Reporting.Persistence.Migrations
{
    [Tags("V1")]
    //Note that this is the version at a particular point of time. If you need the latest version/changes add a future migration and DON'T modify the method below
    [Tags("Development", "Staging", "Production")]
    [Migration(202003250000, TransactionBehavior.Default)]//this number represents 20-03-25 00:00
    public class Migration_202003250000_TestExecutionResults_AddColumns : Migration
    {
        private const string RepSchema = "dbo.rep";//the subschema used in proj service wasn't initialized with proper name so we'll not use it

        public override void Up()
        {
            // The columns are added nullable first so that existing rows can be filled before the
            // next step.
            Alter.Table("ExecutionResults")
                .InSchema(RepSchema)
                .AddColumn("execution_start").AsDateTime().Nullable()
                .AddColumn("reporting_date").AsDateTime().Nullable();
            // Backfills both dates from execution_finished for every row; rows whose
            // execution_finished is null stay null here.
            Execute.Sql($@"
                UPDATE
                    [{RepSchema}].ExecutionResults
                SET
                    [{RepSchema}].ExecutionResults.execution_start = [{RepSchema}].ExecutionResults.execution_finished, 
                    [{RepSchema}].ExecutionResults.reporting_date = [{RepSchema}].ExecutionResults.execution_finished");
            // Re-declaring the columns without Nullable() makes them not null, which fails if the
            // backfill left any null values.
            Alter.Table("ExecutionResults")
                .InSchema(RepSchema)
                .AlterColumn("execution_start").AsDateTime()
                .AlterColumn("reporting_date").AsDateTime();
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
