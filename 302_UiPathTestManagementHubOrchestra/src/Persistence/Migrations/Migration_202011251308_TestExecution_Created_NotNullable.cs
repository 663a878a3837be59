using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201125][1308]

[Migration(202011251308L)]

// Migration to make Created property not nullable
//   
public class Migration_202011251308_TestExecution_Created_NotNullable : Migration
{
    /// <summary>
    /// This placeholder date also marks rows that had no source time. Down uses it to tell which
    /// rows to set back to NULL.
    /// </summary>
    private readonly string _defaultDate = "CONVERT(DATE, '2020-01-01', 126)";

    public override void Up()
    {
        // A missing Created is taken from the parent's StartTime. The LEFT JOIN keeps executions
        // that have no parent set execution, and those get the placeholder date.
        Execute.Sql($@"
                UPDATE TE 
                    SET TE.Created = ISNULL(TSE.StartTime, {_defaultDate})
                FROM [{Constants.SCHEMA}].[{Constants.TableTestExecutions}] TE
                LEFT JOIN [{Constants.SCHEMA}].[{Constants.TableTestSetExecutions}] TSE ON TE.TestSetExecutionId = TSE.Id 
                WHERE TE.Created IS NULL
            ");

        // This comes after the backfill because no NULLs may remain before the column is made
        // required.
        Alter.Column(Constants.ColumnCreated)
            .OnTable(Constants.TableTestExecutions)
            .InSchema(Constants.SCHEMA)
            .AsDateTime()
            .NotNullable();
    }

    public override void Down()
    {
        Alter.Column(Constants.ColumnCreated)
            .OnTable(Constants.TableTestExecutions)
            .InSchema(Constants.SCHEMA)
            .AsDateTime()
            .Nullable();
        
        // The column must be nullable before this runs. Rows whose real Created equals the
        // placeholder date are also cleared.
        Execute.Sql($@"
                UPDATE TE 
                    SET TE.Created = NULL
                FROM [{Constants.SCHEMA}].[{Constants.TableTestExecutions}] TE
                WHERE TE.Created = {_defaultDate}
            ");
    }
}
