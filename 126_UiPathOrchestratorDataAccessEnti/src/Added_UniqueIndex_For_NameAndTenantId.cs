/*
 * Replaces the unique Name index on Environments, Robots and Assets with a unique index on Name
 * plus TenantId, so a name only has to be unique within its tenant.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Added_UniqueIndex_For_NameAndTenantId : DbMigration
    {
        /// <summary>
        /// The old Name-only indexes are dropped before the composite ones are built, and all three
        /// share the index name IX_Name_Tenant.
        /// </summary>
        public override void Up()
        {
            DropIndex("dbo.Environments", new[] { "Name" });
            DropIndex("dbo.Robots", new[] { "Name" });
            DropIndex("dbo.Assets", new[] { "Name" });
            CreateIndex("dbo.Environments", new[] { "Name", "TenantId" }, unique: true, name: "IX_Name_Tenant");
            CreateIndex("dbo.Robots", new[] { "Name", "TenantId" }, unique: true, name: "IX_Name_Tenant");
            CreateIndex("dbo.Assets", new[] { "Name", "TenantId" }, unique: true, name: "IX_Name_Tenant");
        }
        
        /// <summary>
        /// Rebuilding the Name-only unique indexes fails if two tenants already use the same name,
        /// for example robot "R1" in tenants 1 and 2.
        /// </summary>
        public override void Down()
        {
            DropIndex("dbo.Assets", "IX_Name_Tenant");
            DropIndex("dbo.Robots", "IX_Name_Tenant");
            DropIndex("dbo.Environments", "IX_Name_Tenant");
            CreateIndex("dbo.Assets", "Name", unique: true);
            CreateIndex("dbo.Robots", "Name", unique: true);
            CreateIndex("dbo.Environments", "Name", unique: true);
        }
    }
}
