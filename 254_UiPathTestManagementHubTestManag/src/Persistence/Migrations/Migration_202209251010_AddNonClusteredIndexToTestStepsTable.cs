/*
 * Creates and drops a two-column ascending index on tmcore.TestSteps keyed by TenantId and then
 * TestCaseId, so lookups filtering on a tenant, or on a tenant and test case together, can seek
 * instead of scanning.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// Add Non Clustered Index to table TestSteps on columns TenantId and TestCaseId
    /// </summary>
    [Tags("V1"), Tags("Development", "Staging", "Production"), Migration(202209251010, TransactionBehavior.None)]
    [ExcludeFromCodeCoverage] // https://stackoverflow.com/questions/59411626/sonarqube-ignore-certain-classes-or-methods-from-project-coverage
    public class Migration_202209251010_AddNonClusteredIndexToTestStepsTable : Migration
    {
        private const string Table_Name = "TestSteps";
        private const string Schema_Name = "tmcore";
        /// <summary>
        /// Down finds the index by this name, so it must match what Up created.
        /// </summary>
        private const string Index_Name = "IX_TestSteps_TenantId_TestCaseId";

        public override void Up()
        {
            // Column order matters: TenantId leads, so a filter on TestCaseId alone cannot seek on
            // this index.
            Create.Index(Index_Name)
                .OnTable(Table_Name)
                .InSchema(Schema_Name)
                .OnColumn("TenantId").Ascending()
                .OnColumn("TestCaseId").Ascending();
        }

        public override void Down()
        {
            Delete.Index(Index_Name)
                .OnTable(Table_Name)
                .InSchema(Schema_Name);
        }
    }
}
