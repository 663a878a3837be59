using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations;
using System;
using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Add_IsFirstLogin_To_Users : DbMigration, IMigrationMetadata
    {
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_IsFirstLogin_To_Users));
        
        string IMigrationMetadata.Id
        {
            get { return "201803261327108_Add_IsFirstLogin_To_Users"; }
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
            this.AddColumn("dbo.Users", "IsFirstLogin", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            this.DropColumn("dbo.Users", "IsFirstLogin");
        }
    }
}
