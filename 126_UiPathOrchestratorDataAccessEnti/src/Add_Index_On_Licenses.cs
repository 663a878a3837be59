using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_Index_On_Licenses : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateIndex("dbo.Licenses", new[] { "TenantId", "IsDeleted" });
        }
        
        public override void Down()
        {
            DropIndex("dbo.Licenses", new[] { "TenantId", "IsDeleted" });
        }

        string IMigrationMetadata.Id
        {
            get { return "201907230726589_Add_Index_On_Licenses"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        readonly ResourceManager Resources = new ResourceManager(typeof(Add_Index_On_Licenses));
    }
}
