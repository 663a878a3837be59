using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// Add Non Clustered Index to table Requirements on columns TenantId ProjectId and ObjKey.
    /// Note: No Covering index available in Sql server 2012-2014-2016 to include few column
    /// </summary>
    [Tags("V1"), Tags("Development", "Staging", "Production"), Migration(202209251012, TransactionBehavior.None)]
    [ExcludeFromCodeCoverage] // https://stackoverflow.com/questions/59411626/sonarqube-ignore-certain-classes-or-methods-from-project-coverage
    public class Migration_202209251012_AddNonClusteredIndexToRequirementsTable : Migration
    {
        private const string Table_Name = "Requirements";
        private const string Schema_Name = "tmcore";
        private const string Index_Name = "IX_Requirements_TenantId_ProjectId_ObjKey";

        public override void Up()
        {
            // Lookups must filter on TenantId first. Filtering on ProjectId or ObjKey without
            // TenantId cannot seek this index. Every other column is read from the table row.
            Create
                .Index(Index_Name)
                    .OnTable(Table_Name)
                    .InSchema(Schema_Name)
                .OnColumn("TenantId").Ascending()
                .OnColumn("ProjectId").Ascending()
                .OnColumn("ObjKey").Ascending();
        }

        public override void Down()
        {
            // This removes only this index, by the name Up gave it. The table and its rows stay as
            // they are.
            Delete.Index(Index_Name)
                .OnTable(Table_Name)
                .InSchema(Schema_Name);
        }
    }
}
