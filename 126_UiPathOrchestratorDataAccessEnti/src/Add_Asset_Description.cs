using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_Asset_Description : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.Assets", "Description", c => c.String(maxLength: 250));
        }

        public override void Down()
        {
            DropColumn("dbo.Assets", "Description");
        }

        string IMigrationMetadata.Id
        {
            get { return "201907120046567_Add_Asset_Description"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        readonly ResourceManager Resources = new ResourceManager(typeof(Add_Asset_Description));
    }
}
