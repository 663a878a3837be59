using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_Task_Catalog_in_Task : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.Tasks", "TaskCatalogId", c => c.Long());
            AddForeignKey("dbo.Tasks", "TaskCatalogId", "dbo.TaskCatalogs", "Id");
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.Tasks", "TaskCatalogId", "dbo.TaskCatalogs");
            DropColumn("dbo.Tasks", "TaskCatalogId");
        }

        string IMigrationMetadata.Id
        {
            get { return "201906040847497_Add_Task_Catalog_in_Task"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_Task_Catalog_in_Task));
    }
}
