namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class Add_ProvisionType_To_Users_And_Robots : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "ProvisionType", c => c.Int(nullable: false));
            AddColumn("dbo.Users", "ProvisionType", c => c.Int(nullable: false));
            AddColumn("dbo.Users", "LicenseType", c => c.Int());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Users", "LicenseType");
            DropColumn("dbo.Users", "ProvisionType");
            DropColumn("dbo.Robots", "ProvisionType");
        }
    }
}
