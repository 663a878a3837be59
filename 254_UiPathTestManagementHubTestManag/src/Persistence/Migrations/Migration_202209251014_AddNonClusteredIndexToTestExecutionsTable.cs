/*
 * Adds an ascending index on tmcore.TestExecutions keyed by TenantId then ProjectId, helping
 * queries that filter executions by tenant or by tenant and project; Down removes it by the same
 * name. TransactionBehavior.None means FluentMigrator runs it outside a transaction.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// Add Non Clustered Index to table TestExecutions on columns TenantId and ProjectId.
    /// </summary>
    [Tags("V1"), Tags("Development", "Staging", "Production"), Migration(202209251014, TransactionBehavior.None)]
    [ExcludeFromCodeCoverage] // https://stackoverflow.com/questions/59411626/sonarqube-ignore-certain-classes-or-methods-from-project-coverage
    public class Migration_202209251014_AddNonClusteredIndexToTestExecutionsTable : Migration
    {
        private const string Table_Name = "TestExecutions";
        private const string Schema_Name = "tmcore";
        /// <summary>
        /// Down looks the index up by this exact name.
        /// </summary>
        private const string Index_Name = "IX_TestExecutions_TenantId_ProjectId";

        public override void Up()
        {
            // TenantId must come first: a filter on ProjectId alone cannot use this index for a
            // seek.
            Create.Index(Index_Name)
                .OnTable(Table_Name)
                .InSchema(Schema_Name)
                .OnColumn("TenantId").Ascending()
                .OnColumn("ProjectId").Ascending();
        }

        public override void Down()
        {
            Delete.Index(Index_Name)
                .OnTable(Table_Name)
                .InSchema(Schema_Name);
        }
    }
}
