/*
 * Creates a unique index over display name, tenant and deletion time on organization units. Rows
 * may share a display name within a tenant only if their deletion times differ, and SQL Server
 * treats NULLs as equal here. Down drops the index by the same name.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Add_OrganizationUnit_Name_Unique_Index : DbMigration
    {
        public override void Up()
        {
            CreateIndex("dbo.OrganizationUnits", new[] { "DisplayName", "TenantId", "DeletionTime" }, unique: true, name: "IX_OrganizationUnitDisplayName");
        }
        
        public override void Down()
        {
            DropIndex("dbo.OrganizationUnits", "IX_OrganizationUnitDisplayName");
        }
    }
}
