/*
 * Drops the IX_ReleaseId index on QueueDefinitions. Down rebuilds it through a raw SQL helper
 * instead of CreateIndex.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Remove_ReleaseIdIndex_From_Queues : DbMigration
    {
        public override void Up()
        {
            DropIndex("dbo.QueueDefinitions", "IX_ReleaseId");
        }
        
        public override void Down()
        {
            // Recreates the index over ReleaseId, TenantId, OrganizationUnitId and IsDeleted,
            // covering only rows whose ReleaseId is not null.
            Sql(Clauses.TSql.Indexes.CreateIndex(
                "dbo.QueueDefinitions",
                new[] { "ReleaseId", "TenantId", "OrganizationUnitId", "IsDeleted" },
                "ReleaseId IS NOT NULL",
                true,
                "IX_ReleaseId",
                false));
        }
    }
}
