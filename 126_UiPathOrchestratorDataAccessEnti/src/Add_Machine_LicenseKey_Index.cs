/*
 * Adds a non-unique index on Machines over LicenseKey, TenantId and IsDeleted, and Down drops that
 * same index by name.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
	using System.Data.Entity.Migrations;
	
	public sealed partial class Add_Machine_LicenseKey_Index : DbMigration
	{
		public override void Up()
		{
            CreateIndex("dbo.Machines", new string[] { "LicenseKey", "TenantId", "IsDeleted" }, false, "IX_LicenseKey");
        }
        
        public override void Down()
        {
            DropIndex("dbo.Machines", "IX_LicenseKey");
        }
    }
}
