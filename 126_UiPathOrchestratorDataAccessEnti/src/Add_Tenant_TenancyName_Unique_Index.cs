/*
 * Makes the pair of tenancy name and deletion time unique on the tenants table. SQL Server counts
 * NULLs as equal in a unique index, so two rows with the same name and a null deletion time are
 * rejected.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Add_Tenant_TenancyName_Unique_Index : DbMigration
    {
        public override void Up()
        {
            CreateIndex("dbo.Tenants", new[] { "TenancyName", "DeletionTime" }, unique: true, name: "IX_UniqueTenancyName");
        }
        
        public override void Down()
        {
            DropIndex("dbo.Tenants", "IX_UniqueTenancyName");
        }
    }
}
