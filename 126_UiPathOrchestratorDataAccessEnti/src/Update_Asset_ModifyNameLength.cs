namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Update_Asset_ModifyNameLength : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropIndex("dbo.Assets", "IX_Name_Tenant");
            AlterColumn("dbo.Assets", "Name", c => c.String(nullable: false, maxLength: 256));
            CreateIndex("dbo.Assets", new[] { "Name", "TenantId" }, unique: true, name: "IX_Name_Tenant");
        }
        
        public override void Down()
        {
            DropIndex("dbo.Assets", "IX_Name_Tenant");
            AlterColumn("dbo.Assets", "Name", c => c.String(nullable: false, maxLength: 128));
            CreateIndex("dbo.Assets", new[] { "Name", "TenantId" }, unique: true, name: "IX_Name_Tenant");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201611180756474_Update_Asset_ModifyNameLength"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Update_Asset_ModifyNameLength));
    }
}
