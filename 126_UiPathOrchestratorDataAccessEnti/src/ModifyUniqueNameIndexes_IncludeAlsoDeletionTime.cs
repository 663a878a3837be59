namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ModifyUniqueNameIndexes_IncludeAlsoDeletionTime : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropIndex("dbo.Environments", "IX_Name_Tenant");
            DropIndex("dbo.Robots", "IX_Name_Tenant");
            DropIndex("dbo.Assets", "IX_Name_Tenant");
            DropIndex("dbo.QueueDefinitions", "IX_QueueDefinition");
            CreateIndex("dbo.Environments", new[] { "Name", "TenantId", "DeletionTime" }, unique: true, name: "IX_Name_Tenant");
            CreateIndex("dbo.Robots", new[] { "Name", "TenantId", "DeletionTime" }, unique: true, name: "IX_Name_Tenant");
            CreateIndex("dbo.Assets", new[] { "Name", "TenantId", "DeletionTime" }, unique: true, name: "IX_Name_Tenant");
            CreateIndex("dbo.QueueDefinitions", new[] { "Name", "DeletionTime" }, unique: true, name: "IX_QueueDefinition");
        }
        
        public override void Down()
        {
            DropIndex("dbo.QueueDefinitions", "IX_QueueDefinition");
            DropIndex("dbo.Assets", "IX_Name_Tenant");
            DropIndex("dbo.Robots", "IX_Name_Tenant");
            DropIndex("dbo.Environments", "IX_Name_Tenant");
            CreateIndex("dbo.QueueDefinitions", "Name", unique: true, name: "IX_QueueDefinition");
            CreateIndex("dbo.Assets", new[] { "Name", "TenantId" }, unique: true, name: "IX_Name_Tenant");
            CreateIndex("dbo.Robots", new[] { "Name", "TenantId" }, unique: true, name: "IX_Name_Tenant");
            CreateIndex("dbo.Environments", new[] { "Name", "TenantId" }, unique: true, name: "IX_Name_Tenant");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201611231026224_ModifyUniqueNameIndexes_IncludeAlsoDeletionTime"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.ModifyUniqueNameIndexes_IncludeAlsoDeletionTime));
    }
}
