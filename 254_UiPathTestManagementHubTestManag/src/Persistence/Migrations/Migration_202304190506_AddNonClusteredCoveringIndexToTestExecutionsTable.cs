/*
 * Adds an index on tmcore.TestExecutions keyed by ProjectId, carrying thirteen more columns as
 * included columns. Down drops it by the same name.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202304190506)]
    [ExcludeFromCodeCoverage]
    public class Migration_202304190506_AddNonClusteredCoveringIndexToTestExecutionsTable : Migration
    {
        /// <summary>
        /// These constants are shared by Up and Down, so Down removes exactly the index Up created.
        /// </summary>
        private const string TableName = "TestExecutions";
        private const string SchemaName = "tmcore";
        private const string IndexName = "IX_TestExecutions_ProjectId";

        public override void Up()
        {
            // Included columns are stored only at the index leaf level. A query that filters on
            // ProjectId and reads just these columns can be answered from the index without
            // looking up the table rows.
            Create.Index(IndexName)
                .OnTable(TableName)
                .InSchema(SchemaName)
                .OnColumn("ProjectId")
                .Ascending()
                .Include(new string[] {
                    "ExecutionStart",
                    "ExecutionFinished",
                    "TestSetId",
                    "ReportingDate",
                    "Created",
                    "CreatedBy",
                    "Updated",
                    "UpdatedBy",
                    "Source",
                    "Status",
                    "TenantId",
                    "SourceDetails",
                    "ExecutionType" });
        }

        public override void Down()
        {
            Delete.Index(IndexName).OnTable(TableName).InSchema(SchemaName);
        }
    }
}
