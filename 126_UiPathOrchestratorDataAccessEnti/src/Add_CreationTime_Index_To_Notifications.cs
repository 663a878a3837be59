namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler; 
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources; 
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Add_CreationTime_Index_To_Notifications : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_CreationTime_Index_To_Notifications));
        
        public override void Up()
        {
            CreateIndex("dbo.Notifications", "CreationTime");
        }
        
        public override void Down()
        {
            DropIndex("dbo.Notifications", new[] { "CreationTime" });
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201708311059457_Add_CreationTime_Index_To_Notifications"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
