namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Update_AssetValues_ModifyValueLength : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AlterColumn("dbo.AssetValues", "Value", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.AssetValues", "Value", c => c.String(maxLength: 1024));
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201611151142263_Update_AssetValues_ModifyValueLength"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Update_AssetValues_ModifyValueLength));
    }
}
