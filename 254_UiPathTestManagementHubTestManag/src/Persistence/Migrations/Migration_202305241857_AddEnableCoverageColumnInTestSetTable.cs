/*
 * Adds a nullable EnableCoverage flag to tmcore.TestSets and sets it to false for existing rows
 * whose Source is 1, leaving all other rows NULL. Down removes the column.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202305241857)]
    [ExcludeFromCodeCoverage]
    public class Migration_202305241857_AddEnableCoverageColumnInTestSetTable : Migration
    {
        public override void Up()
        {
            // The column stays nullable after the backfill, so NULL remains valid for skipped rows
            // and for new rows.
            Create.Column("EnableCoverage").OnTable("TestSets").InSchema("tmcore")
                .AsBoolean()
                .Nullable();
            UpdateExistingTestSetEnableCoverage();
        }

        public override void Down()
        {
            Delete.Column("EnableCoverage").FromTable("TestSets").InSchema("tmcore");
        }

        private void UpdateExistingTestSetEnableCoverage()
        {
            // Runs batches of 1000 until a pass updates fewer. The EnableCoverage IS NULL filter
            // stops a pass from reselecting rows already set to 0, which is what lets the loop
            // end.
            Execute.Sql(
            @"
                DECLARE @Rows INT,
                        @BatchSize INT;

                SET @BatchSize = 1000;
                SET @Rows = @BatchSize;

                WHILE (@Rows = @BatchSize)
                BEGIN
                    UPDATE TOP (@BatchSize)
                        [tmcore].[TestSets]
                    SET
                        EnableCoverage = 0
                    WHERE
                        Source = 1 AND EnableCoverage is NULL ;

                    SET @Rows = @@ROWCOUNT;
                END;
            ");
        }
    }
}
