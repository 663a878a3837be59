/*
 * Creates an index on tmcore.TestCases over TenantId, ProjectId and ObjKey that also carries
 * AutomationId in its leaf rows. Down drops it by name. The FluentMigrator.SqlServer import
 * supplies Include, which is specific to SQL Server.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// Add Non Clustered Index to table TestCases on columns TenantId ProjectId and ObjKey - include - AutomationId
    /// </summary>
    [Tags("V1"), Tags("Development", "Staging", "Production"), Migration(202209251011, TransactionBehavior.None)]
    [ExcludeFromCodeCoverage] // https://stackoverflow.com/questions/59411626/sonarqube-ignore-certain-classes-or-methods-from-project-coverage
    public class Migration_202209251011_AddNonClusteredIndexToTestCasesTable : Migration
    {
        private const string Table_Name = "TestCases";
        private const string Schema_Name = "tmcore";
        /// <summary>
        /// Shared by Up and Down, so renaming it here keeps both in step.
        /// </summary>
        private const string Index_Name = "IX_TestCases_TenantId_ProjectId_ObjKey";

        public override void Up()
        {
            // Key order TenantId, ProjectId, ObjKey lets queries by tenant, by tenant and project,
            // or by all three seek; Include stores AutomationId as a non-key column so such
            // queries can read it without a lookup into the table.
            Create
                .Index(Index_Name)
                    .OnTable(Table_Name)
                    .InSchema(Schema_Name)
                .OnColumn("TenantId").Ascending()
                .OnColumn("ProjectId").Ascending()
                .OnColumn("ObjKey").Ascending()
                .Include("AutomationId");
        }

        public override void Down()
        {
            Delete.Index(Index_Name)
                .OnTable(Table_Name)
                .InSchema(Schema_Name);
        }
    }
}
