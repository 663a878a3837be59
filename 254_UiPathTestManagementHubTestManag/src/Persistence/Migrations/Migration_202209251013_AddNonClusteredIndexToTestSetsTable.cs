using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// Add Non Clustered Index to table TestSets on columns TenantId ProjectId and ObjKey.
    /// Note: No Covering index available in Sql server 2012-2014-2016 to include few column
    /// </summary>
    [Tags("V1"), Tags("Development", "Staging", "Production"), Migration(202209251013, TransactionBehavior.None)]
    [ExcludeFromCodeCoverage] // https://stackoverflow.com/questions/59411626/sonarqube-ignore-certain-classes-or-methods-from-project-coverage
    public class Migration_202209251013_AddNonClusteredIndexToTestSetsTable : Migration
    {
        private const string Table_Name = "TestSets";
        private const string Schema_Name = "tmcore";
        private const string Index_Name = "IX_TestSets_TenantId_ProjectId_ObjKey";

        public override void Up()
        {
            // Key order is TenantId, ProjectId, ObjKey. Only filters on a leading prefix of these
            // can seek. No columns are included, so reads beyond the keys go back to the table.
            Create
                .Index(Index_Name)
                    .OnTable(Table_Name)
                    .InSchema(Schema_Name)
                .OnColumn("TenantId").Ascending()
                .OnColumn("ProjectId").Ascending()
                .OnColumn("ObjKey").Ascending();
        }

        /// <summary>
        /// This drops only this index, by name. Rows in TestSets are not affected.
        /// </summary>
        public override void Down()
        {
            Delete.Index(Index_Name)
                .OnTable(Table_Name)
                .InSchema(Schema_Name);
        }
    }
}
