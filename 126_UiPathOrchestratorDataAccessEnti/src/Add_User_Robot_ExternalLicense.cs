/*
 * Adds a non-nullable IsExternalLicensed flag to both the Robots and Users tables, with existing
 * rows set to false. Down drops the two columns in reverse order.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Add_User_Robot_ExternalLicense : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "IsExternalLicensed", c => c.Boolean(nullable: false, defaultValue: false));
            AddColumn("dbo.Users", "IsExternalLicensed", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Users", "IsExternalLicensed");
            DropColumn("dbo.Robots", "IsExternalLicensed");
        }
    }
}
