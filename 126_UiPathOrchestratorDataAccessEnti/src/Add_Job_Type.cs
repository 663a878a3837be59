using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations;
using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Add_Job_Type : DbMigration, IMigrationMetadata
    {
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_Job_Type));
        
        string IMigrationMetadata.Id
        {
            get { return "201802221010438_Add_Job_Type"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            this.AddColumn("dbo.Jobs", "Type", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            this.DropColumn("dbo.Jobs", "Type");
        }
    }
}
