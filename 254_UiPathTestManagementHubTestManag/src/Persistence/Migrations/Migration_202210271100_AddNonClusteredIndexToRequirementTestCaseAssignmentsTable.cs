/*
 * Creates a composite index on TenantId, then TestCaseId, for
 * tmcore.RequirementTestCaseAssignments, and removes it by name in Down. Because TenantId leads,
 * lookups of a test case's requirement assignments within one tenant can seek on the index.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [ExcludeFromCodeCoverage]
    [Migration(202210271100)]
    public class Migration_202210271100_AddNonClusteredIndexToRequirementTestCaseAssignmentsTable : Migration
    {
        private const string Table_Name = "RequirementTestCaseAssignments";
        private const string Schema_Name = "tmcore";
        /// <summary>
        /// The name records the table and the column order; Up and Down must use the same value.
        /// </summary>
        private const string Index_Name = "IX_RequirementTestCaseAssignments_TenantId_TestCaseId";

        public override void Up()
        {
            Create
                .Index(Index_Name)
                .OnTable(Table_Name)
                .InSchema(Schema_Name)
                .OnColumn("TenantId").Ascending()
                .OnColumn("TestCaseId").Ascending();
        }

        public override void Down()
        {
            Delete
                .Index(Index_Name)
                .OnTable(Table_Name)
                .InSchema(Schema_Name);
        }

    }
}
